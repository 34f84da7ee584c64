// Stand-in for the parts of Mono.Android that RadMeter.Droid calls. The package's name and version
// are read from the app's AndroidManifest.xml, external storage is a folder of the phone's storage,
// and the intents that are started show on the host screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telefono;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(Ambiente.Cartella, "storage", type));
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string testo;

        Uri(string testo)
        {
            this.testo = testo;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>
        /// Joins the parts as given, without encoding the scheme-specific part or the fragment,
        /// unlike Android, which encodes them.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));

        public override string ToString() => testo;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        internal static XElement Manifest => XElement.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            XElement manifest = Manifest;
            // A package other than the manifest's throws InvalidOperationException here, where
            // Android throws PackageManager.NameNotFoundException; the flags argument is ignored.
            if ((string)manifest.Attribute("package") != packageName)
                throw new InvalidOperationException("Package not installed: " + packageName);
            return new PackageInfo { VersionName = (string)manifest.Attribute(android + "versionName"), VersionCode = (int)manifest.Attribute(android + "versionCode") };
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Context
    {
        public string PackageName => (string)PM.PackageManager.Manifest.Attribute("package");

        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();

        public void StartActivity(Intent intent)
        {
            Schermo.Evento("Intent started: " + intent);
        }
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly List<KeyValuePair<string, object>> extra = new List<KeyValuePair<string, object>>();
        string tipo;
        Android.Net.Uri dati;
        ActivityFlags flags;

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Intent PutExtra(string name, object value)
        {
            // Each call appends, so a repeated key keeps both values, unlike Android, where the
            // later extra replaces the earlier one.
            extra.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public Intent SetType(string type)
        {
            tipo = type;
            return this;
        }

        /// <summary>
        /// Type and data are kept side by side, unlike Android, where SetData clears the type and
        /// SetType clears the data.
        /// </summary>
        public Intent SetData(Android.Net.Uri data)
        {
            dati = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            this.flags |= flags;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public override string ToString()
        {
            return "{" + string.Join(" ", new[] { Action, tipo, dati?.ToString(), flags == 0 ? null : flags.ToString() }.Where(s => s != null)
                .Concat(extra.Select(e => e.Key.Substring(e.Key.LastIndexOf('.') + 1) + "=" + e.Value))) + "}";
        }
    }
}

namespace Android.Views
{
    public class View
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    /// <summary>
    /// The Perform calls are what Android does to the activity; the host makes them.
    /// </summary>
    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void Finish()
        {
            IsFinishing = true;
            // OnPause runs at once inside Finish, unlike Android, which pauses the activity later
            // through its lifecycle.
            OnPause();
            Schermo.Evento("Activity finished");
        }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformPause() => OnPause();

        public void PerformResume() => OnResume();
    }
}
