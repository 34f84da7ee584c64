/*
 * Builds a screen of two lists, points of interest and nuclear plants, where each row shows a
 * distance, a name, a status icon and an arrow, and wires a bottom bar that opens other pages. The
 * constructor sets texts, sizes and tap handlers. Points of interest are built at once on the
 * calling thread, while plants arrive in pages from DatiSensori.listaOrdinata on a worker thread.
 * Paging state lives in maxElem (page size) and NElementiMem (next start index), and
 * SemaforoCaricamento makes each page wait for the one before it. Tapping a row opens a Mappa page
 * for that point, and the hardware back button opens the Geiger page.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaCentrali : ContentPage
    {
        /// <summary>
        /// Rows per plant page, read by CaricaGridCentraliNucleari. Being static, it is shared by
        /// every instance. The constructor sets it to 20 and each load at the bottom sets it to 10.
        /// </summary>
        static int maxElem = 20;
        /// <summary>
        /// Start index of the next plant page. It starts at 20 to match the first page, so the
        /// first load at the bottom begins at index 20 and each later one begins 10 further on.
        /// </summary>
        int NElementiMem = 20;
        // Pages of plants are loaded one at a time, so two loads never share a start index.
        SemaphoreSlim SemaforoCaricamento = new SemaphoreSlim(1);
        public ListaCentrali()
        {
            InitializeComponent();
            // Reset before InizializzaLingua starts the first load, so that load covers 20 plants
            // even when another instance left the shared value at 10.
            maxElem = 20;
            NavigationPage.SetHasNavigationBar(this, false);
            // Besides texts, this builds the point-of-interest rows and takes the semaphore for
            // the first plant load. The scroll handler is attached only afterwards, in
            // InizializzaEventi.
            InizializzaLingua();
            InizializzaSchermo();
            InizializzaEventi();

        }
        public void InizializzaLingua()
        {
            LabPuntidiInteresse.Text = AppResources.PuntiInteresse;
            LabCentraliNucleari.Text = AppResources.CentraliNuclearieTest;
            LabAttiva.Text = AppResources.Attiva;
            LabDismessa.Text = AppResources.Dismessa;
            LabInCostruzione.Text = AppResources.InCostruzione;

            // Built synchronously on the calling thread, before the plant load starts.
            CaricaGridPuntiInteresse();

            // Plants are loaded off the UI thread so the constructor returns before the rows are
            // built. The semaphore is taken here, so a scroll waits for this first page of 20.
            SemaforoCaricamento.Wait();
            Task.Run(async () =>
            {
                await CaricaGridCentraliNucleari(0);
                // Released once the first page's grid changes have been posted, so a waiting
                // scroll load can begin at NElementiMem.
                SemaforoCaricamento.Release();
            });
        }

        public void InizializzaEventi()
        {
            // Each button gets its own recognizer, whose handler posts App.CurrentApp.OpenPage
            // with a page constant to the main thread.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_MAPPA);
                });
            };
            ButtMap.GestureRecognizers.Add(tap);

            tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_GEIGER);
                });
            };
            ButtGieger.GestureRecognizers.Add(tap);
            tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_LEGENDA);
                });
            };
            ButtInfo.GestureRecognizers.Add(tap);

            tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentApp.OpenPage(App.PAGE_IMPOSTAZIONI);
                });
            };
            ButtImpostazioni.GestureRecognizers.Add(tap);

            // Reaching the bottom of MyScroll loads the next plant page.
            MyScroll.Scrolled += OnScrolled;
        }

        private void OnScrolled(object sender, ScrolledEventArgs e)
        {
            ScrollView scrollView = sender as ScrollView;
            // ContentSize.Height minus Height is the largest scroll offset, and the +1 allows for
            // a fractional offset. Example: content 2000 and view 800 give 1200, so ScrollY 1199.5
            // counts as the bottom. Every Scrolled event that meets this test queues one more
            // load.
            if (scrollView.ContentSize.Height - scrollView.Height <= e.ScrollY + 1)
            {
                Task.Run(async () =>
                {
                    // Queued loads wait here and run one after another, and each reads
                    // NElementiMem only after the previous load has advanced it.
                    await SemaforoCaricamento.WaitAsync();
                    // Set inside the lock, so the first load, which already holds the semaphore,
                    // still uses 20.
                    maxElem = 10;
                    await CaricaGridCentraliNucleari(NElementiMem);
                    // Moves by the page size, e.g. from 20 to 30 after the first load at the
                    // bottom.
                    NElementiMem = NElementiMem + maxElem;
                    SemaforoCaricamento.Release();
                });
            }
        }

        public void InizializzaSchermo()
        {
            // All sizes come from the screen width, except the height of BarraBottom, which also
            // uses the screen height.
            double width = MainPage.ScreenWidth;
            double height = MainPage.ScreenHeight;
            // marginSize is a twentieth of the width. Example: a 400-wide screen gives 20, a logo
            // width of about 166.7 and a header 80 high.
            double marginSize = width / 20.0;
            Header_logo.WidthRequest = width / 2.4f;
            Header.HeightRequest = width /5.0;
            Header_logo.Margin = new Thickness(0, marginSize, 0, marginSize/10);
            LabPuntidiInteresse.Padding = new Thickness(marginSize / 1.5, marginSize*1.4f, 0, marginSize * 1.4f);
            LineaPI.WidthRequest = width;
            LineaPI.HeightRequest = width / 30.8f;
            LabCentraliNucleari.Padding = new Thickness(marginSize / 1.5, marginSize * 1.4f, 0, marginSize * 0.4f);
            Legenda.Margin = new Thickness(marginSize/1.5, 0, 0, 0);
            LineaCN.WidthRequest = width;
            LineaCN.HeightRequest = width / 30.8f;
            // Spreads three eighths of the width over 13 gaps. Example: width 400 gives (400 -
            // 250) / 13, about 11.5.
            double paddingButt = (width - width/8.0*5)/13.0;
            BarraBottom.WidthRequest = width;
            // Example: height 800 and paddingButt 11.5 give 48 + 24.2, about 72.2.
            BarraBottom.HeightRequest = height*0.06f+paddingButt*2.1f;
            Thickness thickbutt = new Thickness(paddingButt, paddingButt, paddingButt, paddingButt);
            ButtMap.WidthRequest = width / 8.0;
            ButtCentrali.WidthRequest = width / 8.0;
            ButtGieger.WidthRequest = width / 6.0;
            ButtInfo.WidthRequest = width / 8.0;
            ButtImpostazioni.WidthRequest = width / 8.0;
            SLButtMap.Padding = thickbutt;
            SLButtCentrali.Padding = thickbutt;
            SLButtGieger.Padding = thickbutt;
            SLButtInfo.Padding = thickbutt;
            SLButtImpostazioni.Padding = thickbutt;

        }

        /// <summary>
        /// Fills GridLista once with every hotpoint, nearest first by DistanzaDaPunto, one row
        /// each. A null list leaves the grid empty.
        /// </summary>
        public void CaricaGridPuntiInteresse()
        {
            if (DatiSensori.ListaDatiServer.hotpoints == null)
                return;

            var lista = DatiSensori.ListaDatiServer.hotpoints.OrderBy(o => o.DistanzaDaPunto()).ToList();

            // Columns hold the distance badge (2*), the name (6 units, fixed), the icon (1*) and
            // the arrow (1*).
            GridLista.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            GridLista.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
            GridLista.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            GridLista.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // All rows are defined before the children are placed at row i.
            foreach (var o in lista)
            {
                GridLista.RowDefinitions.Add(new RowDefinition());
            }

            int i = 0;
            foreach (var h in lista)
            {
                string lingua = "en";
                // The saved language is used only when it has exactly two characters; anything
                // else falls back to en.
                var l = Uty.CaricaImpostazioni("Lingua");
                if (l != "" && l.Length == 2)
                {
                    lingua = l;
                }
                string nomeInLingua = h.name;
                // h.lng is read as a code followed by a name. Example: [it, Nome, en, Name] with
                // en finds c = 2 and takes Name. A code in the last slot has no name after it, so
                // h.name stays.
                for (int c = 0; c < h.lng.Count; c++)
                {
                    if (h.lng[c] == lingua)
                    {
                        if (c >= h.lng.Count - 1)
                            break;
                        nomeInLingua = h.lng[c + 1];
                        break;
                    }
                }
                TapGestureRecognizer tap = new TapGestureRecognizer();
                // The handler captures this iteration's h and nomeInLingua, so each row opens its
                // own point.
                tap.Tapped += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The point is wrapped as a PowerPlant for Mappa, with no power, one unit,
                        // status 2 (the value that gets the off icon in the plant list) and the
                        // localized heading as its country.
                        PowerPlant p = new PowerPlant();
                        p.latitude = h.lat;
                        p.longitude = h.lon;
                        p.name = nomeInLingua;
                        p.power_mw = 0;
                        p.units = 1;
                        p.status = 2;
                        p.country = AppResources.PuntiInteresse;
                        await ApriCentrale(p);
                    });
                };


                Frame fr = new Frame();
                fr.BackgroundColor = Color.Black;
                fr.BorderColor = Color.FromHex("#b3b3b3");
                fr.HeightRequest = 15;
                fr.Padding = new Thickness(5, 4, 5, 6);
                fr.Margin = new Thickness(10,0,0,0);
                fr.VerticalOptions = LayoutOptions.Center;
                // Distance from the current GPS fix comes from Uty.CalcolaDistanzaDuePuntiGPS,
                // separately from the DistanzaDaPunto used for sorting.
                double dist = Uty.CalcolaDistanzaDuePuntiGPS(new Location(DatiSensori.PosizioneCorrenteGps.latitudine, DatiSensori.PosizioneCorrenteGps.longitudine),
                                                            new Location(h.lat, h.lon), false);
                Label distanza = new Label();
                distanza.TextColor = Color.White;
                // Format 0,0 groups thousands and pads to two digits. Example: 1234.6 shows as
                // 1,235 km and 5 as 05 km, with separators set by the current culture.
                distanza.Text = string.Format("{0:0,0} km", dist);
                fr.Content = distanza;
                Label nome = new Label();
                nome.Text = nomeInLingua;
                nome.FontSize = 16;
                nome.TextColor = Color.White;
                nome.VerticalOptions = LayoutOptions.Center;
                nome.HorizontalOptions = LayoutOptions.StartAndExpand;
                nome.Margin = new Thickness(20, 0, 0, 0);
                Image imgIco = new Image();
                imgIco.Source = "ico_esplosione.png";
                imgIco.HorizontalOptions = LayoutOptions.End;
                imgIco.VerticalOptions = LayoutOptions.Center;
                imgIco.WidthRequest = 30;
                Image imgFreccia = new Image();
                imgFreccia.Source = "freccia_grigia.png";
                imgFreccia.HorizontalOptions = LayoutOptions.End;
                imgFreccia.VerticalOptions = LayoutOptions.Center;
                imgFreccia.WidthRequest = 20;

                GridLista.Children.Add(fr, 0, i);
                GridLista.Children.Add(nome, 1, i);
                GridLista.Children.Add(imgIco, 2, i);
                GridLista.Children.Add(imgFreccia, 3, i);
                // The same recognizer on all four views makes the whole row tappable.
                fr.GestureRecognizers.Add(tap);
                nome.GestureRecognizers.Add(tap);
                imgIco.GestureRecognizers.Add(tap);
                imgFreccia.GestureRecognizers.Add(tap);
                i++;
            }


        }

        /// <summary>
        /// Appends plants from indice up to indice + maxElem, clamped to the list length, to
        /// GridListaCentrali. It runs off the UI thread, so the controls are created here but every
        /// grid change is posted to the main thread, where posted actions run in order. Returns -1
        /// for a null list and 0 when indice lies past the end.
        /// </summary>
        public async Task<int> CaricaGridCentraliNucleari(int indice)
        {
            if (DatiSensori.listaOrdinata == null)
                return -1;

            // EndElement is an exclusive end index, clamped to Count. Example: indice 20 and
            // maxElem 10 give rows 20 to 29.
            int EndElement = indice + maxElem;
            if (EndElement > DatiSensori.listaOrdinata.Count)
                EndElement = DatiSensori.listaOrdinata.Count;
            // Happens only when indice exceeds Count. An indice equal to Count passes this test
            // and adds nothing.
            if (EndElement < indice)
                return 0;

            var lista = DatiSensori.listaOrdinata;
            // Columns are added only with the first page, and later pages reuse them.
            if (indice == 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    GridListaCentrali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    GridListaCentrali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
                    GridListaCentrali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    GridListaCentrali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                });
            }

            for (int o = indice; o < EndElement; o++)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    GridListaCentrali.RowDefinitions.Add(new RowDefinition());
                });
            }

            // The posted actions below share i: each reads it when it runs and then increments it,
            // so rows fill in order from indice.
            int i = indice;
            int contati = indice;
            // Enumerates from indice to the end of the list; the contati check below stops it at
            // EndElement.
            foreach (var p in lista.GetRange(indice,lista.Count-indice))
            {
                TapGestureRecognizer tap = new TapGestureRecognizer();
                // p is this iteration's own variable, so each tap opens its own plant.
                tap.Tapped += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await ApriCentrale(p);
                    });
                };


                Frame fr = new Frame();
                fr.BackgroundColor = Color.Black;
                fr.BorderColor = Color.FromHex("#b3b3b3");
                fr.HeightRequest = 15;
                fr.Padding = new Thickness(5, 4, 5, 6);
                fr.Margin = new Thickness(10, 0, 0, 0);
                fr.VerticalOptions = LayoutOptions.Center;
                double dist = Uty.CalcolaDistanzaDuePuntiGPS(new Location(DatiSensori.PosizioneCorrenteGps.latitudine, DatiSensori.PosizioneCorrenteGps.longitudine),
                                                            new Location(p.latitude, p.longitude), false);
                Label distanza = new Label();
                distanza.TextColor = Color.White;
                distanza.Text = string.Format("{0:0,0} km", dist);
                fr.Content = distanza;
                Label nome = new Label();
                nome.Text = p.name;
                nome.FontSize = 16;
                nome.TextColor = Color.White;
                nome.VerticalOptions = LayoutOptions.Center;
                nome.HorizontalOptions = LayoutOptions.StartAndExpand;
                nome.Margin = new Thickness(20, 0, 0, 0);
                Image imgIco = new Image();
                // Status 0, 1 and 2 pick the on, under-construction and off icons, and any other
                // value gets the generic one.
                if(p.status == 0)
                {
                    imgIco.Source = "ico_centrale_on.png";
                }
                else if (p.status == 1)
                {
                    imgIco.Source = "ico_centrale_build.png";
                }
                else if (p.status == 2)
                {
                    imgIco.Source = "ico_centrale_off.png";
                }
                else
                {
                    imgIco.Source = "ico_centrale.png";
                }
                imgIco.HorizontalOptions = LayoutOptions.End;
                imgIco.VerticalOptions = LayoutOptions.Center;
                imgIco.WidthRequest = 30;
                Image imgFreccia = new Image();
                imgFreccia.Source = "freccia_grigia.png";
                imgFreccia.HorizontalOptions = LayoutOptions.End;
                imgFreccia.VerticalOptions = LayoutOptions.Center;
                imgFreccia.WidthRequest = 20;
                Device.BeginInvokeOnMainThread(() =>
                {
                    GridListaCentrali.Children.Add(fr, 0, i);
                    GridListaCentrali.Children.Add(nome, 1, i);
                    GridListaCentrali.Children.Add(imgIco, 2, i);
                    GridListaCentrali.Children.Add(imgFreccia, 3, i);
                    fr.GestureRecognizers.Add(tap);
                    nome.GestureRecognizers.Add(tap);
                    imgIco.GestureRecognizers.Add(tap);
                    imgFreccia.GestureRecognizers.Add(tap);
                    i++;
                });
                contati++;
                // contati counts the rows handled from indice. Stopping at EndElement gives
                // maxElem rows, or fewer at the end of the list.
                if(contati == EndElement)
                    break;
                
            }

            return i;

        }

        /// <summary>
        /// Pushes a Mappa page for the plant onto this page's navigation stack.
        /// </summary>
        async public Task ApriCentrale(PowerPlant p)
        {
            await Navigation.PushAsync(new Mappa(p));
        }

        /// <summary>
        /// Returning true stops the default back navigation, and the Geiger page is opened in its
        /// place.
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
