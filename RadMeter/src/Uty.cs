using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RadMeter
{
    /// <summary>
    /// Saved settings, kept in Preferences so they survive a restart, number conversions and
    /// distances, shared by every page.
    /// </summary>
    public static class Uty
    {
        /// <summary>
        /// A missing setting reads as "", since callers compare with Equals and Length.
        /// </summary>
        public static string CaricaImpostazioni(string chiave)
        {
            return Preferences.Get(chiave, "");
        }

        public static void SalvaImpostazioni(string chiave, string valore)
        {
            Preferences.Set(chiave, valore);
        }

        /// <summary>
        /// A missing setting reads as 0.
        /// </summary>
        public static double CaricaImpostazioniDouble(string chiave)
        {
            return Preferences.Get(chiave, 0.0);
        }

        public static void SalvaImpostazioniDouble(string chiave, double valore)
        {
            Preferences.Set(chiave, valore);
        }

        /// <summary>
        /// Numbers are read in the current culture, the one they are written in (CercaCitta saves
        /// "lat#lon#name" that way); text that is not a number gives 0.
        /// </summary>
        public static int ConvertToInt32(string testo)
        {
            int.TryParse(testo, NumberStyles.Integer, CultureInfo.CurrentCulture, out int valore);
            return valore;
        }

        public static double ConvertToDouble(string testo)
        {
            double.TryParse(testo, NumberStyles.Float, CultureInfo.CurrentCulture, out double valore);
            return valore;
        }

        /// <summary>
        /// Great-circle distance in km, or in miles when isMiglia is set.
        /// </summary>
        public static double CalcolaDistanzaDuePuntiGPS(Location l1, Location l2, bool isMiglia)
        {
            double lat1 = l1.Latitude * Math.PI / 180;
            double lat2 = l2.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1;
            double dLon = (l2.Longitude - l1.Longitude) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double km = 2 * 6371 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            return isMiglia ? km / 1.609344 : km;
        }

        /// <summary>
        /// Name of the place nearest the GPS position, "" when the server cannot say.
        /// </summary>
        public static Task<string> getNomeCitta()
        {
            return WebService.getNomeCitta(DatiSensori.PosizioneCorrenteGps.latitudine, DatiSensori.PosizioneCorrenteGps.longitudine);
        }
    }
}
