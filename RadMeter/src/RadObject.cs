using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.Serialization;

namespace RadMeter
{
    /// <summary>
    /// Classe radiometro per leggere la classe restituita dal server del radiometro
    /// </summary>
    [DataContract]
    public class RadObject
    {

        public RadObject()
        {

        }

        /// <summary>
        /// Each list is null if the server omits its key; callers iterate hotpoints without a null
        /// check.
        /// </summary>
        [DataMember]
        public List<RealTimeValue> realtime { get; set; }
        [DataMember]
        public List<PowerPlant> powerplants { get; set; }
        [DataMember]
        public List<NuclearTestSite> testsites { get; set; }
        [DataMember]
        public List<HotPoint> hotpoints { get; set; }



    }


}
