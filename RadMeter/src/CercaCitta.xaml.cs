/*
 * Page where the user types a city name and picks a place from a list. Picking a place stores it
 * as the manual position and closes the modal page. The constructor lays out the controls and, if
 * DatiSensori flags the server data as up to date, fills the list with server hotpoints; it then
 * starts a 0.2-second timer. Typing stores the text in the static chiave and zeroes the static
 * contatore. Each tick advances contatore, and at 10 the page sends chiave to
 * WebService.RicercaCitta and rebuilds the list from the reply.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Collections.Generic;
using Newtonsoft.Json;
using RadMeter.Entita;
using Xamarin.Forms.Internals;
using SkiaSharp;
using Xamarin.Forms.Maps;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace RadMeter
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CercaCitta : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance; holds the latest entry text for the timer to
        /// search.
        /// </summary>
        static string chiave = "";
        /// <summary>
        /// Counts ticks since the last keystroke, so the search waits until typing pauses.
        /// </summary>
        static int contatore = 0;

        public CercaCitta()
        {
            InitializeComponent();

            InizializzaSchermo();
            InizializzaEventi();
            AvviaTimer();

            // Reset after the timer starts because static values outlive an earlier page; without
            // this, leftover text would start a search as soon as the new page opened.
            contatore = 0;
            chiave = "";
            NomeCitta.Placeholder = AppResources.CercaCitta;

            Pagina.Appearing += Pagina_Appearing;
            
        }

        public void InizializzaSchermo()
        {
            // Spacing is a fraction of screen width: for width 400, pad is 20, the margin is
            // 20,40,20,20, the entry is 360 wide, and the logo is about 166.7 wide with bottom
            // margin 2.
            double screenEdgePad = MainPage.ScreenWidth / 20;

            SLCitta.Margin = new Thickness(screenEdgePad, screenEdgePad * 2, screenEdgePad, screenEdgePad);
            NomeCitta.WidthRequest = MainPage.ScreenWidth - screenEdgePad * 2;

            Header_logo.WidthRequest = MainPage.ScreenWidth / 2.4;
            Header_logo.Margin = new Thickness(0, screenEdgePad, 0, screenEdgePad/10);

        }

        public void InizializzaEventi()
        {
            NomeCitta.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                contatore = 0;
                chiave = e.NewTextValue;
            };



            if (DatiSensori.isDatiServerAggiornati)
            {
                List<CittaClass> listaDati = new List<CittaClass>();
                foreach (HotPoint hp in DatiSensori.ListaDatiServer.hotpoints)
                {
                    CittaClass rsp = new CittaClass();
                    // Stays "en" unless the saved Lingua setting is exactly two characters.
                    string lingua = "en";

                    string lng = Uty.CaricaImpostazioni("Lingua");
                    //Controllo che la lingua sia impostata ed abbia una lunghezza valida
                    if (lng != "" && lng.Length == 2)
                        lingua = lng;

                    string _name = hp.name;
                    // hp.lng is read as alternating code and name: for ["it","Roma","en","Rome"]
                    // and "en", x is 2 and the name becomes lng[3], "Rome"; with no match, or the
                    // code last, hp.name is kept.
                    for (int x=0; x < hp.lng.Count; x++)
                    {
                        if (hp.lng[x] == lingua)
                        {
                            if (x >= hp.lng.Count - 1) break;
                            _name = hp.lng[x + 1];
                            break;
                        }

                    }

                    rsp.name = _name;
                    rsp.latitude = hp.lat;
                    rsp.longitude = hp.lon;
                    rsp.provincia = "HOTPOINT";
                    listaDati.Add(rsp);
                }

                CreaListaRisultati(listaDati);
            }



            // tappabile
            var tapBack = new TapGestureRecognizer();
            // you can handle "Tapped" event in your code behind using:
            tapBack.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // code to run on the main thread
                    await Navigation.PopModalAsync();
                });
            };

            Back.GestureRecognizers.Add(tapBack);
        }

        public void AvviaTimer()
        {
            // Runs while the page is pushed: a popped page has no parent, and its timer stops.
            Device.StartTimer(TimeSpan.FromSeconds(.2), () =>
            {
                VerificaPerRicerca();
                return Parent != null; // runs again, or false to stop
            });
        }

        public void VerificaPerRicerca()
        {
            // With an empty key the counter stays put and the wait icon is left as it is.
            if (chiave.Length == 0) return;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // code to run on the main thread

                    if (contatore > 0 && contatore < 10)
                    {
                        // Ticks 1 to 9 after a keystroke show the wait icon; tick 0 shows nothing.
                        IconaWait.IsVisible = true;
                    }
                    else if (contatore > 200)
                    {
                        IconaWait.IsVisible = false;

                    }

                    // At 0.2 seconds a tick, the search starts about two seconds after the last
                    // keystroke, and its results replace the hotpoint list.
                    if (contatore == 10)
                    {
                        IconaWait.IsVisible = false;
                        CreaListaRisultati(await WebService.RicercaCitta(chiave));
                    }

                    // Runs only after any awaited search returns, so the counter moves past 10
                    // once the reply is shown.
                    contatore++;
                });

            
        }

        /// <summary>
        /// Each call assigns a new StackLayout to SVListaRisultati, replacing the whole previous
        /// list; an empty list leaves the view blank.
        /// </summary>
        private void CreaListaRisultati(List<CittaClass> listaRisultati)
        {

            StackLayout SLLista = new StackLayout()
            {
                Orientation = StackOrientation.Vertical
            };

            foreach (CittaClass citta in listaRisultati)
            {
                //Creo una griglia per l'item
                StackLayout SL = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical
                };

                // Side padding is 1/70 of screen width, e.g. 10 on a 700-wide screen.
                double mostraScreenPad = MainPage.ScreenWidth / 70;
                SL.Padding = new Thickness(mostraScreenPad, 0, mostraScreenPad, 0);




                Label LBtext = new Label()
                {
                    TextColor = Color.White,
                    FontSize = 24,
                    Text = citta.name,
                    Padding=new Thickness(0,0,0,0),
                    Margin=new Thickness(0,0,0,0)
                };

                Label LBHotPointTag = new Label()
                {
                    FontSize = 12,
                    Text = " "+citta.provincia,
                    TextColor = Color.White,
                    Padding=new Thickness(0,0,0,0),
                    Margin = new Thickness(0, 0, 0, 0)

                };



                //Linea di separazione
                BoxView boxLine = new BoxView()
                {
                    Color = Color.FromHex("#343434"),
                    WidthRequest =MainPage.ScreenWidth,
                    HeightRequest = 1
                };



                SL.Children.Add(LBtext);
                SL.Children.Add(LBHotPointTag);
                SL.Children.Add(boxLine);


                //Creo gesture recognizer per selezionare la città cliccando sull'item
                var tapCitta = new TapGestureRecognizer();
                // foreach gives each iteration its own citta, so each row's handler saves its own
                // city.
                tapCitta.Tapped += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {

                    //Salvo posizione manuale

                        DatiSensori.PosizioneCorrenteManuale = new PosizioneGps();
                        DatiSensori.PosizioneCorrenteManuale.latitudine = citta.latitude;
                        DatiSensori.PosizioneCorrenteManuale.longitudine = citta.longitude;
                        DatiSensori.PosizioneCorrenteManuale.NomeCitta = citta.name;
                        DatiSensori.isDatiRadiazioneAggiornati = false;

                        Uty.SalvaImpostazioni("Selettore1", "MANUALE");
                        // Saved as latitude#longitude#name, e.g. 45.46#9.19#Milano.
                        Uty.SalvaImpostazioni("PosizioneCorrenteManuale", citta.latitude + "#" + citta.longitude+"#"+citta.name);
                        await Navigation.PopModalAsync();
                    });
                };
                SL.GestureRecognizers.Add(tapCitta);

                SLLista.Children.Add(SL);
            }

            SVListaRisultati.Content = SLLista;
        }

        private void Pagina_Appearing(object sender, EventArgs e)
        {
            NomeCitta.Focus();
        }
    }
}
