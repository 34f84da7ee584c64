/*
 * Static state shared across pages: the GPS and manual positions, freshness flags, dose rates and
 * the latest server data. Values live only in memory for the app process.
 */
using RadMeter.Entita;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;




using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Stormlion.ImageCropper;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace RadMeter
{
    public static class DatiSensori
    {
        public static int isSensoreGpsAble = -1; //=-1 non inizializzato; =0  Gps no; =1 gps OK; =2 manual position; = 3 server UI
        public static bool isSensoreGpsDisabilitato = false;

        public static PosizioneGps PosizioneCorrenteGps = new PosizioneGps();
        /// <summary>
        /// CercaCitta replaces this with a new PosizioneGps when a city row is tapped.
        /// </summary>
        public static PosizioneGps PosizioneCorrenteManuale = new PosizioneGps();
        public static bool isDatiGpsAggiornati=false;
        public static bool isDatiRadiazioneAggiornati = false;

        /// <summary>
        /// -1 marks these dose rates (µSv/h) as not yet measured.
        /// </summary>
        public static double ms_medio = -1;
        public static double ms_min = -1;
        public static double ms_max = -1;

        public static double pixel_distance = -1;
        public static RadObject ListaDatiServer = new RadObject();
        /// <summary>
        /// CercaCitta builds its hotpoint list from ListaDatiServer only while this is true.
        /// </summary>
        public static bool isDatiServerAggiornati = false;

        public static List<PowerPlant> listaOrdinata = new List<PowerPlant>();
    }
}
