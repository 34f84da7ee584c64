/*
 * A settings page that lets the user choose between two skins. The constructor keeps a label from
 * the calling page, then sizes the layout from the screen width, wires the tap handlers and marks
 * the current skin. Tapping a skin saves the choice through Uty.SalvaImpostazioni, applies it with
 * Skin.setSkin, rewrites the caller's label and swaps the two selection-dot images. The back
 * control pops this page off the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace RadMeter
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SkinSelect : ContentPage
    {
        /// <summary>
        /// Label that belongs to the previous page, so it shows the new skin name as soon as this
        /// page closes.
        /// </summary>
        Label Lab;
        public SkinSelect(Label Lab_skin_sel)
        {
            InitializeComponent();

            this.Lab = Lab_skin_sel;
            NavigationPage.SetHasNavigationBar(this, false);
            InizializzaSchermo();
            InizializzaEventi();
            InizializzaLingua();

        }

        /// <summary>
        /// Only IDSKIN values 1 and 2 change the dots; any other value leaves them as the XAML
        /// defines them.
        /// </summary>
        public void InizializzaLingua()
        {
            LabSikin.Text = AppResources.Skin;
            if (Skin.IDSKIN == 1)
            {
                Skin_Sel1.Source = "puntino_selected.png";
                Skin_Sel2.Source = "puntino_unselected.png";
            }
            else if (Skin.IDSKIN == 2)
            {
                Skin_Sel1.Source = "puntino_unselected.png";
                Skin_Sel2.Source = "puntino_selected.png";
            }
        }
        public void InizializzaEventi()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // The pop is queued onto the UI thread instead of running inside the gesture
                // callback.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                });
            };
            Back.GestureRecognizers.Add(tap);

            tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The choice is saved before it is applied, so the stored setting and the live
                    // skin end up matching.
                    Uty.SalvaImpostazioni("Skin", "1");
                    Skin.setSkin(1);
                    Lab.Text = "CD V-700 MODEL";
                    Skin_Sel1.Source = "puntino_selected.png";
                    Skin_Sel2.Source = "puntino_unselected.png";

                });

            };
            Skin1.GestureRecognizers.Add(tap);

            tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    Uty.SalvaImpostazioni("Skin", "2");
                    Lab.Text = "SOVIET 1956";
                    Skin.setSkin(2);
                    Skin_Sel1.Source = "puntino_unselected.png";
                    Skin_Sel2.Source = "puntino_selected.png";
                });

            };
            Skin2.GestureRecognizers.Add(tap);

        }
        /// <summary>
        /// Every size comes from the screen width. At width 400, distanza is 20, the logo is about
        /// 166.7 wide and the header is 80 high.
        /// </summary>
        public void InizializzaSchermo()
        {
            double ScreenWidth = MainPage.ScreenWidth;
            double ScreenHeight = MainPage.ScreenHeight;
            double distanza = ScreenWidth / 20;

            Header_logo.WidthRequest = ScreenWidth / 2.4f;
            Header.HeightRequest = ScreenWidth / 5;
            Header_logo.Margin = new Thickness(0, distanza, 0, distanza / 10);
            Img_back.HeightRequest = ScreenWidth / 20;

            // At width 400, this gives a left padding of about 13.3 and a top and bottom padding
            // of 28.
            LabSikin.Padding = new Thickness(distanza / 1.5, distanza * 1.4f, 0, distanza * 1.4f);
            LineaImpostazioni.WidthRequest = ScreenWidth;
            LineaImpostazioni.HeightRequest = ScreenWidth / 30.8f;


            // Both skin rows use the same sizes. At width 400, each preview is about 57.1 wide
            // with side margins of about 16.7.
            Skin_Img1.WidthRequest = ScreenWidth / 7;
            Skin_Img1.Margin = new Thickness(distanza / 1.2f, distanza / 2, distanza / 1.2f, distanza / 2);
            Skin_Sel1.WidthRequest = ScreenWidth / 20;
            Skin_Sel1.Margin = new Thickness(distanza / 2, 0, distanza / 1.2f, 0);


            Skin_Img2.WidthRequest = ScreenWidth / 7;
            Skin_Img2.Margin = new Thickness(distanza / 1.2f, distanza / 2, distanza / 1.2f, distanza / 2);
            Skin_Sel2.WidthRequest = ScreenWidth / 20;
            Skin_Sel2.Margin = new Thickness(distanza / 2, 0, distanza / 1.2f, 0);

            LineaSeparazione.HeightRequest = ScreenWidth / 20;
        }
    }

}
