/*
 * Reports the installed app's version name and numeric version code to shared Xamarin.Forms code;
 * each call looks up the app's own package info through the package manager.
 */
using Android.Content.PM;

[assembly: Xamarin.Forms.Dependency(typeof(RadMeter.Droid.Version_Android))]
namespace RadMeter.Droid
{
    public class Version_Android : IAppVersion
    {
        public string GetVersion()
        {
            var context = Android.App.Application.Context;
            var packageManager = context.PackageManager;
            // Flags of 0 request only the basic package info, which includes both version fields.
            var packageInfo = packageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionName;
        }

        public int GetBuild()
        {
            var context = Android.App.Application.Context;
            var packageManager = context.PackageManager;
            var packageInfo = packageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionCode;
        }
    }
}
