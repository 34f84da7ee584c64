// Stand-in for Xamarin.Essentials, whose device features only throw on this host: the members
// RadMeter calls. The GPS fix, the display and the storage come from the phone's settings (Telefono.Ambiente).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telefono;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    /// <summary>
    /// The fix is RADMETER_GPS, "lat,lon[,altitude[,accuracy]]"; without it location is turned off.
    /// The last known location is the last fix handed out.
    /// </summary>
    public static class Geolocation
    {
        static Location ultima;

        public static Task<Location> GetLastKnownLocationAsync()
        {
            // Null until GetLocationAsync has run once in this process, unlike Essentials, which
            // can return a location the system cached earlier.
            return Task.FromResult(ultima);
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // The requested accuracy is ignored, unlike Essentials; Accuracy comes only from the
            // fourth value of the setting.
            string fix = Ambiente.Leggi("RADMETER_GPS", "");
            if (fix == "")
                throw new FeatureNotEnabledException("Location is turned off");

            double[] v = fix.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            ultima = new Location(v[0], v[1])
            {
                Altitude = v.Length > 2 ? v[2] : (double?)null,
                Accuracy = v.Length > 3 ? v[3] : (double?)null
            };
            return Task.FromResult(ultima);
        }
    }

    public struct DisplayInfo
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Density { get; set; }
    }

    /// <summary>
    /// The display is RADMETER_SCHERMO, "width x height @ density" in pixels.
    /// </summary>
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                string[] v = Ambiente.Leggi("RADMETER_SCHERMO", "1080x2340@3").Split('x', '@');
                return new DisplayInfo
                {
                    Width = double.Parse(v[0], CultureInfo.InvariantCulture),
                    Height = double.Parse(v[1], CultureInfo.InvariantCulture),
                    Density = double.Parse(v[2], CultureInfo.InvariantCulture)
                };
            }
        }

        /// <summary>
        /// Only remembers the value and nothing keeps the screen awake, unlike Essentials, which
        /// sets the window's keep-screen-on flag.
        /// </summary>
        public static bool KeepScreenOn { get; set; }
    }

    public static class Vibration
    {
        public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

        public static void Vibrate(TimeSpan duration) => Schermo.Evento("Vibration " + duration.TotalMilliseconds + " ms");
    }

    public struct DevicePlatform
    {
        readonly string nome;

        DevicePlatform(string nome)
        {
            this.nome = nome;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.nome == b.nome;
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => a.nome != b.nome;
        public override bool Equals(object obj) => obj is DevicePlatform p && p == this;
        public override int GetHashCode() => nome?.GetHashCode() ?? 0;
        public override string ToString() => nome;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    /// <summary>
    /// Kept in preferences.json in the phone's storage, so settings survive a restart.
    /// </summary>
    public static class Preferences
    {
        static readonly object blocco = new object();

        static string File => Path.Combine(Ambiente.Cartella, "preferences.json");

        static Dictionary<string, string> Carica()
        {
            return System.IO.File.Exists(File)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, string>();
        }

        public static string Get(string key, string defaultValue)
        {
            lock (blocco)
                return Carica().TryGetValue(key, out string valore) ? valore : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (blocco)
            {
                var tutte = Carica();
                // A null value is stored as null and read back as null, unlike Essentials, which
                // removes the key so that Get returns the default.
                tutte[key] = value;
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(tutte, Formatting.Indented));
            }
        }

        public static double Get(string key, double defaultValue)
        {
            string valore = Get(key, (string)null);
            return valore == null ? defaultValue : double.Parse(valore, CultureInfo.InvariantCulture);
        }

        public static void Set(string key, double value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }
}
