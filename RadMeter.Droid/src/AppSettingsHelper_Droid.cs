using Android.Content;
using RadMeter.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppSettingsHelper_Droid))]
namespace RadMeter.Droid
{
    /// <summary>
    /// Opens the app's page in the system settings, where location can be turned on.
    /// </summary>
    public class AppSettingsHelper_Droid : IAppSettingsHelper
    {
        public void OpenAppSettings()
        {
            Context context = Android.App.Application.Context;
            Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
            intent.AddFlags(ActivityFlags.NewTask);
            intent.SetData(Android.Net.Uri.FromParts("package", context.PackageName, null));
            context.StartActivity(intent);
        }
    }
}
