/*
 * Data contract for one reading of a device: its location, id and model, capture time as a
 * DateTime and as a long, µSv/h and cpm values, coordinates, and an online status code.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace RadMeter
{
    [DataContract]
    public class RealTimeValue
    {

        /// <summary>
        /// Status codes for offline: 0 is online, and the other two are distinct offline states.
        /// </summary>
        public const int ONLINE = 0;
        public const int OFFLINE_SHORT = 1;
        public const int OFFLINE_LONG = 2;

        public RealTimeValue()
        {
        }

        /// <summary>
        /// Only 0 counts as online. IsOffline is its exact negation, so any other value, even one
        /// outside these constants, counts as offline.
        /// </summary>
        public bool IsOnline()
        {
            return this.offline == ONLINE;
        }
        public bool IsOffline()
        {
            return this.offline != ONLINE;
        }

        [DataMember]
        public string location
        {
            get;
            set;
        }

        [DataMember]
        public string id
        {
            get;
            set;
        }

        [DataMember]
        public string model
        {
            get;
            set;
        }

        [DataMember]
        public DateTime capture
        {
            get;
            set;
        }

        [DataMember]
        public long capturets
        {
            get;
            set;
        }

        [DataMember]
        public double uSvh
        {
            get;
            set;
        }

        [DataMember]
        public int cpm
        {
            get;
            set;
        }

        [DataMember]
        public double latitude
        {
            get;
            set;
        }

        [DataMember]
        public double longitude
        {
            get;
            set;
        }

        [DataMember]
        public int offline
        {
            get;
            set;
        }
    }
}
