/*
 * Shows power plants as pins on a satellite map and, for a selected plant, fills in its details
 * and a radiation reading fetched from a web service. The parameterless constructor adds one pin
 * per plant in the shared server list and centres a 500 km region on the current GPS position. The
 * other constructor adds only the given plant, zooms to it and fetches its reading at once.
 * Tapping a pin resolves its plant, stores it in the static centrale_sel, refreshes the labels and
 * calls ScaricaDati. The bottom-bar icons switch pages through App.CurrentApp.OpenPage.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mappa : ContentPage
    {

        /// <summary>
        /// Static, so the selection is shared by every Mappa instance and outlives the page. The
        /// parameterless constructor does not reset it, so a refresh tap there reuses the last
        /// plant chosen. ScaricaDati does nothing while it is null.
        /// </summary>
        public static PowerPlant centrale_sel;

        public Mappa()
        {
            InitializeComponent();
            InizializzaSchermo();
            InizializzaEventi();

            MappaGoogle.MapType = MapType.Satellite;


            // cont is each plant's index in powerplants and ends up in the pin's Address, so
            // OnMarkerClickedAsync can look the plant up again. This holds only while that list
            // keeps the same order.
            int cont = 0;
            foreach (PowerPlant p in DatiSensori.ListaDatiServer.powerplants)
            {
                CreaPin(p, false,cont);
                cont++;
            }

            // Opens with a 500 km radius around the phone's last known position.
            MuoviMappaConCentro(500, DatiSensori.PosizioneCorrenteGps.latitudine, DatiSensori.PosizioneCorrenteGps.longitudine);
        }


        //specifica centrale
        public Mappa(PowerPlant centrale)
        {
            InitializeComponent();
            InizializzaSchermo();
            InizializzaEventi();

            MappaGoogle.MapType = MapType.Satellite;
            centrale_sel = centrale;

            // 999999 is the index OnMarkerClickedAsync checks for to use centrale_sel instead of a
            // list lookup. isCentra true zooms to a 2 km radius around the pin.
            CreaPin(centrale, true, 999999);
            ImpostaTesto(centrale);
            ScaricaDati();
        }


        public void InizializzaSchermo()
        {
            double altezzaSchermo = MainPage.ScreenHeight;
            double LarghezzaSchermo = MainPage.ScreenWidth;

            // Three eighths of the width divided by 13. For a 360-wide screen this is (360 - 225)
            // / 13 ≈ 10.4, used as padding on all four sides of each button.
            double DimensioneMinimaPulsanti = ((LarghezzaSchermo - (LarghezzaSchermo / 8 * 5)) / 13);


            IcoCentrale.WidthRequest = LarghezzaSchermo/10;

            Blocco1.WidthRequest = LarghezzaSchermo*0.7;
            Blocco2.WidthRequest = LarghezzaSchermo*0.3;
            ImgScala.WidthRequest = LarghezzaSchermo*0.28;


            BarraBottom.WidthRequest = LarghezzaSchermo;
            // For a 640 × 360 screen: 640 × 0.06 + 10.4 × 2.1 ≈ 38.4 + 21.8 = 60.2.
            BarraBottom.HeightRequest = altezzaSchermo * 0.06 + DimensioneMinimaPulsanti * 2.1;



            Thickness PaddingPulsanti = new Thickness(DimensioneMinimaPulsanti, DimensioneMinimaPulsanti, DimensioneMinimaPulsanti, DimensioneMinimaPulsanti);



            ButtMap.WidthRequest = LarghezzaSchermo / 8;
            ButtCentrali.WidthRequest = LarghezzaSchermo / 8;
            ButtGieger.WidthRequest = LarghezzaSchermo / 6;
            ButtInfo.WidthRequest = LarghezzaSchermo / 8;
            ButtImpostazioni.WidthRequest = LarghezzaSchermo / 8;

            SLButtMap.Padding = PaddingPulsanti;
            SLButtCentrali.Padding = PaddingPulsanti;
            SLButtGieger.Padding = PaddingPulsanti;
            SLButtInfo.Padding = PaddingPulsanti;
            SLButtImpostazioni.Padding = PaddingPulsanti;


        }


        public void InizializzaEventi()
        {
            // Button event handling
            var tgr_Centrali = new TapGestureRecognizer();
            // Each handler posts the page switch to the main thread before calling OpenPage.
            tgr_Centrali.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_CENTRALI);
                });
            };
            ButtCentrali.GestureRecognizers.Add(tgr_Centrali);

            var tgr_Gieger = new TapGestureRecognizer();
            tgr_Gieger.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_GEIGER);
                });
            };
            ButtGieger.GestureRecognizers.Add(tgr_Gieger);

            var tgr_Info = new TapGestureRecognizer();
            tgr_Info.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_LEGENDA);
                });
            };
            ButtInfo.GestureRecognizers.Add(tgr_Info);

            var tgr_Impostazioni = new TapGestureRecognizer();
            tgr_Impostazioni.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_IMPOSTAZIONI);
                });
            };
            ButtImpostazioni.GestureRecognizers.Add(tgr_Impostazioni);

            var tgr_Valore = new TapGestureRecognizer();
            tgr_Valore.Tapped += (s, e) =>
            {
                // Refetches the reading for whichever plant centrale_sel currently holds.
                ScaricaDati();
            };
            ButtGetValore.GestureRecognizers.Add(tgr_Valore);
        }


        void ScaricaDati()
        {
            Device.BeginInvokeOnMainThread(async () =>
                {
                    // The placeholder is set before the null check, so with no plant selected the
                    // label keeps showing "-.---".
                    LabValore.Text = "-.---";
                    if (centrale_sel == null) return;

                    double valore = await WebService.getRadiazioneFFZ(centrale_sel.latitude, centrale_sel.longitude, false);

                    ImgScala.Source = getNomeImgRotella(valore);
                    LabValore.Text = String.Format("{0:0.000}", valore);
                    LabValoreUnitaMisura.Text = "µS/h";
                }
            );
        }


        //valore in uSv/h
        private static string getNomeImgRotella(double valore)
        {
            // Readings above 20 are clamped to 20; zero and negative readings fall through every
            // range and give ind_0.png.
            if (valore > 20) valore = 20;
            if (valore > 0 && valore <= 2)
            {
                // For readings in (0, 2] the image number grows by one per 0.1. For example, 1.0
                // gives 10 + 1 = ind_11, and 2.0 gives ind_21.
                int nr_img = (int)(valore * 10);
                nr_img++;
                return "ind_" + nr_img.ToString() + ".png";
            }

            if (valore > 2 && valore <= 4)
            {
                // For readings in (2, 4] the numbers continue the sequence: 3.0 gives (int)12.5 +
                // 21 = ind_33, and 4.0 gives 25 + 21 = ind_46.
                int nr_img = (int)((valore - 2) * 1.25 * 10);
                nr_img += 21;
                return "ind_" + nr_img.ToString() + ".png";
            }
            if (valore > 4 && valore <= 6)
            {
                // For readings in (4, 6] the images advance more slowly: 5.0 gives (int)6.5 + 47 =
                // ind_53.
                int nr_img = (int)((valore - 4) * 0.65 * 10);
                nr_img += 47;
                return "ind_" + nr_img.ToString() + ".png";
            }
            if (valore > 6 && valore <= 20)
            {
                // For readings in (6, 20] the clamped maximum of 20 gives (int)(14 × 1.215) = 17,
                // plus 61 = ind_78.
                int nr_img = (int)((valore - 6) * 1.215);
                nr_img += 61;
                return "ind_" + nr_img.ToString() + ".png";
            }
            return "ind_0.png";
        }



        public void CreaPin(PowerPlant centrale, bool isCentra, int indice)
        {
            // Address carries the list index as text, not a postal address; it is the only link
            // from a pin back to its plant.
            Pin pin = new Pin
            {
                Position = new Position(centrale.latitude, centrale.longitude),
                Label = centrale.name,
                Address = indice.ToString(),
                Type = PinType.Place
            };
            pin.MarkerClicked += OnMarkerClickedAsync;
            MappaGoogle.Pins.Add(pin);


            if (isCentra)
            {
                MapSpan target = MapSpan.FromCenterAndRadius(pin.Position, Distance.FromKilometers(2));
                MappaGoogle.MoveToRegion(target);
            }
        }


        public void MuoviMappa(double zoomLevel, double latitudine, double longitudine)
        {
            // The span comes from the region currently visible, so only the centre moves. Nothing
            // happens while VisibleRegion is still null.
            if (MappaGoogle.VisibleRegion != null)
                MappaGoogle.MoveToRegion(new MapSpan(new Position(latitudine, longitudine), MappaGoogle.VisibleRegion.LatitudeDegrees, MappaGoogle.VisibleRegion.LongitudeDegrees));
        }

        public void MuoviMappaConCentro(double KmRaggio, double latitudine, double longitudine)
        {
            Position p = new Position(latitudine, longitudine);
            MapSpan target = MapSpan.FromCenterAndRadius(p, Distance.FromKilometers(KmRaggio));
            MappaGoogle.MoveToRegion(target);
        }


        public void ImpostaTesto(PowerPlant p)
        {
            NomeCentrale.Text = p.name.ToUpper();
            LabLuogo.Text = p.country;

            // If status matches none of the three constants, LabStato keeps the text from the
            // previously shown plant.
            if (p.status == PowerPlant.ATTIVA) LabStato.Text = AppResources.Attiva;
            if (p.status == PowerPlant.COSTRUZIONE) LabStato.Text = AppResources.InCostruzione;
            if (p.status == PowerPlant.DISMESSA) LabStato.Text = AppResources.Dismessa;

            // n0 rounds to a whole number with the current culture's group separator; for example,
            // 1234.5 becomes "1,235 MW" under an English culture.
            LabMW.Text = String.Format("{0:n0} MW", p.power_mw);
            LabReattori.Text = p.units.ToString() + " " + AppResources.unita;

            LabDistanza.Text = String.Format("{0:n0} Km", p.DistanzaDaPunto());
        }


        async void OnMarkerClickedAsync(object sender, PinClickedEventArgs e)
        {
            // Hides the map's own callout, because the plant details appear in the page labels
            // instead.
            e.HideInfoWindow = true;

            PowerPlant centraleSelezionata = new PowerPlant();
            int i = Uty.ConvertToInt32(((Pin)sender).Address);
            // 999999 marks the single pin created by the one-plant constructor. Any other value is
            // an index into powerplants.
            if (i == 999999)
            {
                centraleSelezionata = centrale_sel;
            }
            else
            {
                centraleSelezionata = DatiSensori.ListaDatiServer.powerplants[i];
            }

            centrale_sel = centraleSelezionata;
            ImpostaTesto(centraleSelezionata);
            ScaricaDati();
        }


        async void OnInfoWindowClickedAsync(object sender, PinClickedEventArgs e)
        {
            var pin = sender as Pin;
            await DisplayAlert("Info Window Clicked", "The info window was clicked for " + pin.Label + ".", "Ok");
        }




        //impediamo al rotellino indietro del cell di fare qualcosa
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the default back navigation
            // never runs and the Geiger page opens instead.
            Device.BeginInvokeOnMainThread(() =>
            {
                App.CurrentApp.OpenPage(App.PAGE_GEIGER);
            });
            return true;
        }



    }
}
