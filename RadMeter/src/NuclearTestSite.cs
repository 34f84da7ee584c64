using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Essentials;
using Xamarin.Forms;



namespace RadMeter
{
    /// <summary>
    /// Classe per leggere i dati relativi agli test site sul sito di guerre atomiche
    /// </summary>

    [DataContract]
    public class NuclearTestSite
    {
        public NuclearTestSite()
        {
        }

        /// <summary>
        /// Property names are the JSON keys of the server's test site records and must not be
        /// renamed.
        /// </summary>
        [DataMember]
        public string country { get; set; }
        [DataMember]
        public string site_name { get; set; }
        [DataMember]
        public string site_location { get; set; }
        /// <summary>
        /// Decimal degrees, as read from the server.
        /// </summary>
        [DataMember]
        public double latitude { get; set; }
        [DataMember]
        public double longitude { get; set; }
        [DataMember]
        public string description { get; set; }
        
    }
}
