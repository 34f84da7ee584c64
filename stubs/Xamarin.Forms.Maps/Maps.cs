// Stand-in for Xamarin.Forms.Maps (not served here): the members RadMeter calls. The map keeps its
// pins and visible region; the host screen shows them and raises MarkerClicked when a pin is tapped.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            // Longitude is kept as given in this stub, while Xamarin.Forms.Maps also clamps it to
            // -180..180.
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        Distance(double metri)
        {
            Meters = metri;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromKilometers(double km) => new Distance(km * 1000);
    }

    public class MapSpan
    {
        const double KmPerGrado = 111.32;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.98e-6), 90);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.98e-6), 180);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromKilometers(LatitudeDegrees * KmPerGrado / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double gradiLat = 2 * radius.Kilometers / KmPerGrado;
            double gradiLon = gradiLat / Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 0.01);
            return new MapSpan(center, gradiLat, gradiLon);
        }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element
    {
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        /// <summary>
        /// What a tap on the marker does; returns whether the info window is to stay hidden.
        /// </summary>
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public class Map : View
    {
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public MapType MapType { get; set; }
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // In this stub VisibleRegion is set at once. In Xamarin.Forms.Maps, MoveToRegion only
            // asks the platform map to move, and VisibleRegion changes when the native map reports
            // its new region.
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
        }
    }
}
