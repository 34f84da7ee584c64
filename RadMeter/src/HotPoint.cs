/*
 * Data contract for one server hotpoint: position, default name and lng, which CercaCitta reads as
 * alternating language code and localized name.
 */
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Classe per leggere i dati relativi agli Hotpoint dal server col metodo POST
/// </summary>



namespace RadMeter
{
    [DataContract]
    public class HotPoint
    {
        public HotPoint()
        {

        }


        [DataMember]
        public double lat { get; set; }
        [DataMember]
        public double lon { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public List<string> lng { get; set; }


        /// <summary>
        /// Measures from the GPS position, not the manual one, through
        /// Uty.CalcolaDistanzaDuePuntiGPS.
        /// </summary>
        public double DistanzaDaPunto()
        {
            Xamarin.Essentials.Location l1 = new Xamarin.Essentials.Location(DatiSensori.PosizioneCorrenteGps.latitudine, DatiSensori.PosizioneCorrenteGps.longitudine);
            Xamarin.Essentials.Location l2 = new Xamarin.Essentials.Location(lat, lon);
            return Uty.CalcolaDistanzaDuePuntiGPS(l1,l2,false);
        }

        




    }
}
