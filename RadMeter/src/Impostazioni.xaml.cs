/*
 * Runs the settings screen. The constructor builds the XAML controls and hides the navigation bar.
 * It then fills the localized texts, sizes the controls from the stored screen dimensions and
 * attaches tap handlers. The language picker shows the stored "Lingua" setting, and picking an
 * entry saves a language code, switches the UI culture and reloads every text. The tap handlers
 * open sub-pages on the navigation stack, switch main sections through App.CurrentApp.OpenPage, or
 * open the platform's store link. The hardware back button jumps to the Geiger section instead of
 * leaving the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Impostazioni : ContentPage
    {
        public Impostazioni()
        {
            // Must run before the Inizializza calls, because they all read named controls that
            // only exist once the XAML has been loaded.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            InizializzaLingua();
            InizializzaSchermo();
            InizializzaEventi();

        }
        /// <summary>
        /// Reads every visible text from AppResources, so calling it again after a culture change
        /// refreshes the page in place. It also syncs the picker with the saved language and shows
        /// the version and build.
        /// </summary>
        public void InizializzaLingua()
        {

            LabImpostazioni.Text = AppResources.Impostazioni; 

            Lab_language.Text = AppResources.Lingua;
            Lab_skin.Text = AppResources.Skin;
            Lab_aggiornamento.Text = AppResources.Aggiornamento;

            // Only skin ids 1 and 2 set a name; any other value leaves Lab_skin_sel with whatever
            // text it already had.
            if (Skin.IDSKIN == 1)
            {
                Lab_skin_sel.Text = "CD V-700 MODEL";
            }
            else if (Skin.IDSKIN == 2)
            {
                Lab_skin_sel.Text = "SOVIET 1956";
            }

            Lab_Informazioni.Text = AppResources.Informazioni;

            // Matching is by substring, in the listed order, and the first hit wins. For example,
            // a stored "pt-BR" gives index 5, and anything with no listed code falls back to index
            // 0. The indexes must stay in step with the codes saved in
            // PicketLanguage_SelectedIndexChanged.
            string lingua = Uty.CaricaImpostazioni("Lingua");
            //Lingue: en, it, ja, fr, es, pt, de, ru, zh(pol)
            if (lingua.Contains("en"))
            {
                PicketLanguage.SelectedIndex = 0; //Inglese
            }
            else if (lingua.Contains("it"))
            {
                PicketLanguage.SelectedIndex = 1; //Italiano
            }
            else if (lingua.Contains("ja"))
            {
                PicketLanguage.SelectedIndex = 2;//Jappo
            }
            else if (lingua.Contains("fr"))
            {
                PicketLanguage.SelectedIndex = 3; //Francese
            }
            else if (lingua.Contains("es"))
            {
                PicketLanguage.SelectedIndex = 4; //spanish
            }
            else if (lingua.Contains("pt"))
            {
                PicketLanguage.SelectedIndex = 5; //Portogese
            }
            else if (lingua.Contains("de"))
            {
                PicketLanguage.SelectedIndex = 6; //tedesco
            }
            else if (lingua.Contains("ru"))
            {
                PicketLanguage.SelectedIndex = 7; //Russo
            }
            else if (lingua.Contains("zh"))
            {
                PicketLanguage.SelectedIndex = 8; //Polacco
            }
            else
            {
                PicketLanguage.SelectedIndex = 0; //default inglese
            }
            //ottengo la versione dell'app
            var versioneVar = DependencyService.Get<IAppVersion>().GetVersion();
            // Version and build come from the platform implementation of IAppVersion. A build of
            // 42 shows as " (build 42) " after "Ver. " plus the version string.
            int buildVersioneVar = DependencyService.Get<IAppVersion>().GetBuild();

            Lab_version.Text = "Ver. " + versioneVar;
            Lab_build.Text = " (build " + buildVersioneVar.ToString() + ") ";
        }
        /// <summary>
        /// Maps each picker index back to the same code that InizializzaLingua matches, so a saved
        /// choice is shown again on the next visit. Any index outside 0 to 8, such as -1, changes
        /// nothing.
        /// </summary>
        private void PicketLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((Picker)sender).SelectedIndex == 0) //Inglese
            {
                Uty.SalvaImpostazioni("Lingua", "en");
                // The culture is set before InizializzaLingua so that the labels are re-read in
                // the new language. That call then sets SelectedIndex to the value it already
                // holds.
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 1) //Italiano
            {
                Uty.SalvaImpostazioni("Lingua", "it");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("it", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 2) //Jappo
            {
                Uty.SalvaImpostazioni("Lingua", "ja");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("ja", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 3) //Francese
            {
                Uty.SalvaImpostazioni("Lingua", "fr");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("fr", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 4) //spanish
            {
                Uty.SalvaImpostazioni("Lingua", "es");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("es", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 5) //Portogese
            {
                Uty.SalvaImpostazioni("Lingua", "pt");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("pt", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 6) //tedesco
            {
                Uty.SalvaImpostazioni("Lingua", "de");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("de", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 7) //Russo
            {
                Uty.SalvaImpostazioni("Lingua", "ru");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("ru", false);
                InizializzaLingua();
            }
            else if (((Picker)sender).SelectedIndex == 8) //Polacco
            {
                Uty.SalvaImpostazioni("Lingua", "zh");
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("zh", false);
                InizializzaLingua();
            }
        }

        /// <summary>
        /// g2 is given a fresh recognizer before each control, so every control gets its own
        /// recognizer with exactly one handler.
        /// </summary>
        public void InizializzaEventi()
        {

            //**********EVENTO CAMBIO SKIN
            TapGestureRecognizer g2 = new TapGestureRecognizer();

            g2.Tapped += (s, e) =>
            {
                // Navigation is queued on the main thread because it changes the UI.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The skin page gets this page's own label instance rather than a copy of its
                    // text.
                    await Navigation.PushAsync(new SkinSelect(Lab_skin_sel));
                });
            };

            ButtCambiaSkin.GestureRecognizers.Add(g2);


            //**********EVENTO APRE PAGINA MAP
            g2 = new TapGestureRecognizer();

            g2.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Section switches go through the app-level OpenPage with a page constant, not
                    // through this page's navigation stack.
                    App.CurrentApp.OpenPage(App.PAGE_MAPPA);
                });
            };

            ButtMap.GestureRecognizers.Add(g2);

            //**********EVENTO APRE PAGINA CENTRALI
            g2 = new TapGestureRecognizer();

            g2.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_CENTRALI);
                });
            };

            ButtCentrali.GestureRecognizers.Add(g2);



            //**********EVENTO APRE LA PAGINA GEIGER
            g2 = new TapGestureRecognizer();

            g2.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_GEIGER);
                });
            };

            ButtGieger.GestureRecognizers.Add(g2);

            //**********EVENTO APRE LA PAGINA LEGENDA
            g2 = new TapGestureRecognizer();

            g2.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_LEGENDA);
                });
            };

            ButtInfo.GestureRecognizers.Add(g2);

            //**********EVENTO APRE LA GOOGLE PLAY(ANDROID) O APP STORE(Ios)
            g2 = new TapGestureRecognizer();

            g2.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    //APRO LO STORE
                    string url = MainPage.url_aggiornamentoAndroid;
                    // url starts with the Android value, but both branches overwrite it. Every
                    // platform other than Android gets the iOS link.
                    if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                    {
                        url = MainPage.url_aggiornamentoAndroid; //uri per l'aggiornamento
                    }
                    else
                    {
                        url = MainPage.url_aggiornamentoIos; //uri per l'aggiornamento
                    }

                    // new Uri throws UriFormatException if the configured link is not a valid
                    // absolute URI.
                    Device.OpenUri(new Uri(url));
                });
            };

            Aggiornamento.GestureRecognizers.Add(g2);

            //**********EVENTO APRE PAGINA INFORMAZIONI
            g2 = new TapGestureRecognizer();

            g2.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new Informazioni());
                });
            };

            ButtInformazioni.GestureRecognizers.Add(g2);
        }

        /// <summary>
        /// Every size derives from MainPage.ScreenWidth and ScreenHeight, so those must be set
        /// before this page is built. For example, a width of 360 gives a PaddingMargin of 18.
        /// </summary>
        public void InizializzaSchermo()
        {
            double screenWidth = MainPage.ScreenWidth;
            double screenHeight = MainPage.ScreenHeight;

            //utilizzo un valore per margini e padding
            double PaddingMargin = screenWidth / 20;


            //Header
            Header_logo.WidthRequest = screenWidth / 2.4F;
            // With a width of 360, the header is 72 high and the logo is 150 wide, with 18 above
            // it and 1.8 below.
            Header.HeightRequest = screenWidth / 5;
            Header_logo.Margin = new Thickness(0, PaddingMargin, 0, PaddingMargin / 10);


            //Body
            LabImpostazioni.Padding = new Thickness(PaddingMargin / 1.5, PaddingMargin * 1.4F, 0, PaddingMargin * 1.4F);
            LineaImpostazioni.WidthRequest = screenWidth;
            LineaImpostazioni.HeightRequest = screenWidth / 30.8F;
            
            //buttone lingua
            Img_ico_language.WidthRequest = screenWidth / 9.3F;
            // The three menu rows share the same icon width (screen/9.3) and the same arrow width
            // (screen/20), so changing one row's values alone breaks the alignment.
            Img_ico_language.Margin = new Thickness(PaddingMargin / 1.2F, PaddingMargin / 2, PaddingMargin / 1.2F, PaddingMargin / 2);
            Img_freccia1.WidthRequest = screenWidth / 20;
            Img_freccia1.Margin = new Thickness(PaddingMargin / 2, 0, PaddingMargin / 1.2F, 0);

            //buttone skin
            Img_ico_skin.WidthRequest = screenWidth / 9.3F;
            Img_ico_skin.Margin = new Thickness(PaddingMargin / 1.2F, PaddingMargin / 2, PaddingMargin / 1.2F, PaddingMargin / 2);
            Img_freccia2.WidthRequest = screenWidth / 20;
            Img_freccia2.Margin = new Thickness(PaddingMargin / 2, 0, PaddingMargin / 1.2F, 0);

            //buttone info
            Img_IcoInfo.WidthRequest = screenWidth / 9.3F;
            Img_IcoInfo.Margin = new Thickness(PaddingMargin / 1.2F, PaddingMargin / 2, PaddingMargin / 1.2F, PaddingMargin / 2);
            Img_freccia3.WidthRequest = screenWidth / 20;
            Img_freccia3.Margin = new Thickness(PaddingMargin / 2, 0, PaddingMargin / 1.2F, 0);

            //Aggiornamento
            LineaSeparazione.HeightRequest = screenWidth / 20;
            // The update label and the version label use the same side inset as the menu icons.
            Lab_aggiornamento.Margin = new Thickness(PaddingMargin / 1.2F, 0, 0, 0);
            Lab_version.Margin = new Thickness(PaddingMargin / 2 , 0 , PaddingMargin / 1.2F, 0);

            //BarraBottom
            double distBarraBottom = (screenWidth - screenWidth / 8 * 5) / (3 * 4 + 1);
            BarraBottom.WidthRequest = screenWidth;
            // With a height of 640 and a width of 360, the bar is 38.4 + 2.1 × 10.38, about 60.2
            // high.
            BarraBottom.HeightRequest = screenHeight * 0.06F + distBarraBottom * 2.1F;

            var RigHor = new Thickness(distBarraBottom, distBarraBottom, distBarraBottom, distBarraBottom);
            ButtMap.WidthRequest = screenWidth / 8;
            ButtCentrali.WidthRequest = screenWidth / 8;
            ButtGieger.WidthRequest = screenWidth / 6;
            ButtInfo.WidthRequest = screenWidth / 8;
            ButtImpostazioni.WidthRequest = screenWidth / 8;
            // The chained assignment gives all five button containers the same equal padding of
            // one gap.
            SLButtMap.Padding = SLButtCentrali.Padding = SLButtGieger.Padding = SLButtInfo.Padding = SLButtImpostazioni.Padding = RigHor;
        }
        /// <summary>
        /// Returning true consumes the back press, so the page is neither popped nor closed. The
        /// app switches to the Geiger section on the main thread instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                App.CurrentApp.OpenPage(App.PAGE_GEIGER);
            });
            return true;
        }

    }
}
