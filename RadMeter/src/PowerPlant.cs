/*
 * Data contract for one power plant; serialization fills only the DataMember properties, and the
 * constants are not serialized. DatiSensori.listaOrdinata holds a list of these. DistanzaDaPunto
 * takes its start point from DatiSensori.PosizioneCorrenteGps, so its result depends on that
 * position having been set.
 */
using System.Net.NetworkInformation;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System.Runtime.Serialization;

using Xamarin.Forms.Maps;

namespace RadMeter
{
    /// <summary>
    /// Classe per leggere i dati relativi alle centrali dal sito online di greenpeace
    /// </summary>


    [DataContract]
    public class PowerPlant
    {
        #region Campi dati
        /// <summary>
        /// Three distinct int codes from 0 to 2, the same type as status.
        /// </summary>
        public const int ATTIVA = 0;
		public const int COSTRUZIONE = 1;
		public const int DISMESSA = 2;
		#endregion



        
        



        public PowerPlant()
        {

        }


        [DataMember]
        public string name { get; set; }
        [DataMember]
        public int units { get; set; }
        [DataMember]
        public double power_mw { get; set; }
        [DataMember]
        public int year_start { get; set; }
        [DataMember]
        public int year_end { get; set; }
        [DataMember]
        public string country { get; set; }
        [DataMember]
        public double latitude { get; set; }
        [DataMember]
        public double longitude { get; set; }
        [DataMember]
        public int status { get; set; }
        #region Methods
        /// <summary>
        /// Same calculation as in HotPoint, with this plant's latitude and longitude as the end
        /// point; the manual position is not used.
        /// </summary>
        public double DistanzaDaPunto()
        {
            Xamarin.Essentials.Location l1 = new Xamarin.Essentials.Location(DatiSensori.PosizioneCorrenteGps.latitudine, DatiSensori.PosizioneCorrenteGps.longitudine);
            Xamarin.Essentials.Location l2 = new Xamarin.Essentials.Location(latitude, longitude);
            return Uty.CalcolaDistanzaDuePuntiGPS(l1, l2, false);
        }

        #endregion


    }
}
