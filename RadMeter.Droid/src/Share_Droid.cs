/*
 * Saves the image bytes as a JPEG in a public external-storage folder, then opens the system share
 * chooser with a send intent carrying a caption and a file URI to that image.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using RadMeter.Droid;
using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(Share_Droid))]
namespace RadMeter.Droid
{
    public class Share_Droid : IShare
    {
        public async void Share(byte[] imageData)
        {
            var dir = Android.OS.Environment.GetExternalStoragePublicDirectory("Temp");
            if (!File.Exists(dir.Path))
                Directory.CreateDirectory(dir.Path);

            // The fixed name means each share overwrites the previous image.
            string path = dir.Path + "/" + "tempfile.jpg";
            File.WriteAllBytes(path, imageData);
            Context context = Android.App.Application.Context;
            Intent intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraText, "Radiation Scan Pro");
            intent.SetType("image/*");
            intent.PutExtra(Intent.ExtraStream, Uri.Parse("file://" + path));
            // The cast throws if the Forms context is not the MainActivity.
            MainActivity ma = (MainActivity)Forms.Context;
            ma.StartActivity(Intent.CreateChooser(intent, "Sharing"));
        }
    }
}
