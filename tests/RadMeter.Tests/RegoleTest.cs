/*
 * Tests that run the app inside the test process and reach its pages and non-public rules
 * directly, each checking one rule with small worked cases; a last class covers branches that only
 * the whole app reaches, through AppSulTelefono. TelefonoInProcesso starts the app once, and xUnit
 * hands that one instance to every RegoleTest test through the InProcesso collection. These tests
 * therefore run one at a time on the same app and static state, and tests that change environment
 * variables or static flags restore them in finally. Tests that create or read pages do so through
 * SulMainThread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RadMeter.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace RadMeter.Tests
{
    /// <summary>
    /// The app in this process, started by the host as the launcher starts it, with the meter's
    /// timer stopped so that the tests alone change its state.
    /// </summary>
    public sealed class TelefonoInProcesso
    {
        /// <summary>
        /// The settings and environment are written before Avvia, so the app starts on the meter
        /// with the shared server and the fix 41.9,12.5.
        /// </summary>
        public TelefonoInProcesso()
        {
            string cartella = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "radmeter-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(cartella, "preferences.json"), "{\"isTutorialVisto\":\"OK\",\"Selettore1\":\"GPS\"}");
            Environment.SetEnvironmentVariable("RADMETER_DATI", cartella);
            Environment.SetEnvironmentVariable("RADMETER_SERVER", AppSulTelefono.Server);
            Environment.SetEnvironmentVariable("RADMETER_GPS", "41.9,12.5");
            Host = new Telefono.Lanciatore();
            Host.Avvia();
            // Stopping the meter's timer after start leaves the needle and the value to the tests;
            // the sleep gives start-up 1.5 s before the first test runs.
            App.isFermaTimer = true;
            Thread.Sleep(1500);
        }

        public Telefono.Lanciatore Host { get; }

        /// <summary>
        /// Passes the action to Piattaforma.Ciclo.Send and leaves the state argument unused; the
        /// tests use it to create pages and read their views.
        /// </summary>
        public static void SulMainThread(Action azione) => Piattaforma.Ciclo.Send(_ => azione(), null);
    }

    /// <summary>
    /// The fixture is created once for all tests in this collection, and xUnit runs the tests of
    /// one collection one at a time, so they share one app and its static state.
    /// </summary>
    [CollectionDefinition("InProcesso")]
    public class InProcesso : ICollectionFixture<TelefonoInProcesso>
    {
    }

    [Collection("InProcesso")]
    public class RegoleTest
    {
        readonly TelefonoInProcesso telefono;

        public RegoleTest(TelefonoInProcesso telefono)
        {
            this.telefono = telefono;
        }

        /// <summary>
        /// Calls a non-public static method by name so a private rule can be tested; a wrong name
        /// makes GetMethod return null, and the call then throws NullReferenceException.
        /// </summary>
        static object Privato(Type tipo, string metodo, params object[] argomenti) =>
            tipo.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, argomenti);

        [Fact]
        public void Lancetta_TrePendenzeELimiti()
        {
            // At start the meter is the current page of the navigation stack.
            var misuratore = (MainPage)((NavigationPage)Application.Current.MainPage).CurrentPage;
            // Each pair is a value and its expected angle. The slope is 18 degrees per unit up to
            // 5 (-55 at 0 to 35 at 5), 1.88 per unit from 5 to 10 (38.76, 44.4) and 0.85 per unit
            // above 10 (48.65 at 15). The limits are -55 below zero and 52.9 at the top, which 25
            // has passed.
            foreach (var (valore, angolo) in new[] { (-3.0, -55.0), (3.0, -1.0), (5.0, 35.0), (7.0, 38.76), (10.0, 44.4), (15.0, 48.65), (25.0, 52.9) })
            {
                misuratore.RuotaLancetta(valore, true);
                // The needle moves over time, so the angle is polled every 50 ms for up to 2 s
                // until it is within 0.06 degrees.
                for (int attese = 0; attese < 40 && Math.Abs(Lavori.Rotazione(telefono.Host.Schermata()) - angolo) > 0.06; attese++)
                    Thread.Sleep(50);
                Assert.Equal(angolo, Lavori.Rotazione(telefono.Host.Schermata()), 0.06);
            }
        }

        [Fact]
        public void Rotella_ImmagineDellaScalaPerFascia()
        {
            // Each value maps to the scale image of its band; negatives share ind_0 with zero, and
            // 20 and 30 both give ind_78.
            foreach (var (valore, immagine) in new[] { (-1.0, "ind_0.png"), (0.0, "ind_0.png"), (1.0, "ind_11.png"), (2.0, "ind_21.png"), (3.0, "ind_33.png"), (5.0, "ind_53.png"), (20.0, "ind_78.png"), (30.0, "ind_78.png") })
                Assert.Equal(immagine, Privato(typeof(Mappa), "getNomeImgRotella", valore));
        }

        [Fact]
        public void Foto_DimensioneDelTestoSecondoLaLunghezza()
        {
            // Text size depends on the screen width and density set here: width 360 at density 3
            // gives 90 for texts of up to 18 characters and 83 for 28.
            MainPage.ScreenWidth = 360;
            MainPage.ScreenDensity = 3;
            Assert.Equal(90, Privato(typeof(Foto), "setTextSizeForWidth", "Roma"));
            Assert.Equal(90, Privato(typeof(Foto), "setTextSizeForWidth", new string('x', 18)));
            Assert.Equal(83, Privato(typeof(Foto), "setTextSizeForWidth", new string('x', 28)));
        }

        [Fact]
        public void Skin_CambioSegnalatoUnaVoltaENomiDeiFile()
        {
            // isSkinChanged reports a change once and then clears it. Setting the same skin again
            // is no change, while 2 followed by 1 twice counts as one change.
            Skin.setSkin(2);
            Assert.True(Skin.isSkinChanged());
            Assert.False(Skin.isSkinChanged());
            // With skin 2 set, the file names carry the _2 suffix.
            Assert.Equal("sfondo_2.jpg", Skin.getNomeSfondo());
            Assert.Equal("leva_d_2.png", Skin.getNomeSelettore1_man());
            Assert.Equal("quadrante_led_on_2.png", Skin.getNomeQuadranteSpia_on());
            Skin.setSkin(2);
            Assert.False(Skin.isSkinChanged());
            Skin.setSkin(1);
            Skin.setSkin(1);
            Assert.True(Skin.isSkinChanged());
        }

        [Fact]
        public void ListaCentrali_ScrollRavvicinatiCaricanoOgniCentraleUnaVolta()
        {
            ListaCentrali lista = null;
            // Four scroll positions, 1 to 4, arrive in a row. After 1.5 s each plant must appear
            // exactly once: 36 rows in the order of DatiSensori.listaOrdinata.
            TelefonoInProcesso.SulMainThread(() =>
            {
                lista = new ListaCentrali();
                var scroll = (IScrollViewController)lista.FindByName<ScrollView>("MyScroll");
                for (int y = 1; y <= 4; y++)
                    scroll.SetScrolledPosition(0, y);
            });
            Thread.Sleep(1500);
            TelefonoInProcesso.SulMainThread(() =>
            {
                // Column 1 of each row holds the name label, and sorting by row gives the
                // on-screen order.
                var nomi = lista.FindByName<Grid>("GridListaCentrali").Children.Where(v => Grid.GetColumn(v) == 1).OrderBy(Grid.GetRow).Select(v => ((Label)v).Text).ToList();
                Assert.Equal(36, nomi.Count);
                Assert.Equal(DatiSensori.listaOrdinata.Select(p => p.name), nomi);
            });
        }

        [Fact]
        public void CercaCitta_ChiusaNonCercaPiu()
        {
            CercaCitta pagina = null;
            TelefonoInProcesso.SulMainThread(() =>
            {
                // The page is opened, given text that starts a search and closed, all in one
                // main-thread step; 3 s later its results must not hold Torino, so a search that
                // ends after the close leaves the page untouched.
                pagina = new CercaCitta();
                Application.Current.MainPage.Navigation.PushModalAsync(pagina);
                pagina.FindByName<Entry>("NomeCitta").Text = "Tor";
                Application.Current.MainPage.Navigation.PopModalAsync();
            });
            Thread.Sleep(3000);
            TelefonoInProcesso.SulMainThread(() =>
            {
                var righe = ((StackLayout)pagina.FindByName<ScrollView>("SVListaRisultati").Content).Children.Cast<StackLayout>();
                Assert.DoesNotContain("Torino", righe.Select(r => ((Label)r.Children[0]).Text));
            });
        }

        [Fact]
        public void SelettoreLingua_IndiceECodice()
        {
            // The picker order follows this code order; index 6 is de, as the end-to-end settings
            // test also picks.
            string[] codici = { "en", "it", "ja", "fr", "es", "pt", "de", "ru", "zh" };
            TelefonoInProcesso.SulMainThread(() =>
            {
                for (int i = 0; i < codici.Length; i++)
                {
                    // Each pick must save the code and set CurrentUICulture to it, and a new
                    // settings page must show the same index; the final index 0 restores English
                    // for the other tests on the shared app.
                    new Impostazioni().FindByName<Picker>("PicketLanguage").SelectedIndex = i;
                    Assert.Equal(codici[i], Uty.CaricaImpostazioni("Lingua"));
                    Assert.Equal(codici[i], CultureInfo.CurrentUICulture.Name);
                    Assert.Equal(i, new Impostazioni().FindByName<Picker>("PicketLanguage").SelectedIndex);
                }
                new Impostazioni().FindByName<Picker>("PicketLanguage").SelectedIndex = 0;
            });
        }

        [Fact]
        public async Task Gps_LaPosizioneInCacheVinceSuUnaNuova()
        {
            // A different fix is offered, but the position already held from start-up, 41.9,12.5,
            // must stay; the variable is restored so later tests see the start-up fix.
            Environment.SetEnvironmentVariable("RADMETER_GPS", "45.0,9.0,120,8");
            try
            {
                await Gps.AvviaGPS();
                Assert.Equal(41.9, DatiSensori.PosizioneCorrenteGps.latitudine);
                Assert.Equal(12.5, DatiSensori.PosizioneCorrenteGps.longitudine);
                Assert.Equal(1, DatiSensori.isSensoreGpsAble);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RADMETER_GPS", "41.9,12.5");
            }
        }

        [Fact]
        public void StazioneInTempoReale_SoloOfflineZeroEOnline()
        {
            // Only offline equal to ONLINE counts as online; both named offline codes and any
            // other number, such as 7, count as offline.
            Assert.True(new RealTimeValue { offline = RealTimeValue.ONLINE }.IsOnline());
            foreach (int offline in new[] { RealTimeValue.OFFLINE_SHORT, RealTimeValue.OFFLINE_LONG, 7 })
            {
                var stazione = new RealTimeValue { offline = offline };
                Assert.False(stazione.IsOnline());
                Assert.True(stazione.IsOffline());
            }
        }

        [Fact]
        public async Task WebService_ServerSpentoLasciaIDatiComeErano()
        {
            // Binding to port 0 and then stopping the listener gives a loopback port with nothing
            // listening, so every request fails to connect.
            var libera = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            libera.Start();
            Environment.SetEnvironmentVariable("RADMETER_SERVER", "http://127.0.0.1:" + ((System.Net.IPEndPoint)libera.LocalEndpoint).Port + "/");
            libera.Stop();
            // The current data and mean are kept to prove that failed requests leave them
            // untouched.
            RadObject dati = DatiSensori.ListaDatiServer;
            double medio = DatiSensori.ms_medio;
            try
            {
                // The download flag is set beforehand to check that a failed download clears it.
                MainPage.isScaricamentoDatiInCorso = true;
                await WebService.getRadiazioneLANBENIX(45, 9, true);
                Assert.False(MainPage.isScaricamentoDatiInCorso);
                Assert.Equal(medio, DatiSensori.ms_medio);
                // On failure each call gives its empty result: 0, an empty list or an empty name.
                Assert.Equal(0, await WebService.getRadiazioneFFZ(45, 9, false));
                await WebService.getAllDatiLANBENIX();
                Assert.Same(dati, DatiSensori.ListaDatiServer);
                Assert.Empty(await WebService.RicercaCitta("Roma"));
                Assert.Equal("", await WebService.getNomeCitta(45, 9));
            }
            finally
            {
                Environment.SetEnvironmentVariable("RADMETER_SERVER", AppSulTelefono.Server);
            }
        }

        [Fact]
        public void Banner_UnitaDiProvaONessunBanner()
        {
            // This first Prendi takes the events gathered so far, so the Prendi at the end sees
            // only this test's events.
            Telefono.Schermo.Prendi();
            try
            {
                // isBannerTest makes the renderer use the test ad unit.
                MainPage.isBannerTest = true;
                var renderer = new AdMobViewRenderer(Forms.Context);
                renderer.SetElement(new AdMobView());
                Assert.Equal("ADMOB_ANDROID_TEST_BANNER_ID", renderer.Control.AdUnitId);

                // With isNotViewBanner also set, the renderer creates no control, so only the
                // first renderer's banner is shown.
                MainPage.isNotViewBanner = true;
                renderer = new AdMobViewRenderer(Forms.Context);
                renderer.SetElement(new AdMobView());
                Assert.Null(renderer.Control);
                Assert.Equal(new[] { "Ad banner shown: ADMOB_ANDROID_TEST_BANNER_ID" }, Telefono.Schermo.Prendi());
            }
            finally
            {
                // The flags are static on MainPage, so they are reset for the other tests that
                // share the app.
                MainPage.isBannerTest = MainPage.isNotViewBanner = false;
            }
        }
    }

    /// <summary>
    /// Branches that only the whole app reaches, each in its own process.
    /// </summary>
    public class RegoleSulTelefonoTest
    {
        [Fact]
        public void Tutorial_IlTestoDiChiusuraApreIlMisuratore()
        {
            // A fresh app with no settings starts in the tutorial; on its last step, tapping the
            // closing text also opens the meter and saves the flag.
            using var app = new AppSulTelefono();
            for (int i = 0; i < 4; i++)
                app.Fai("swipe");
            Assert.Contains("== MainPage ==", app.Fai("tap ChiudiTutorial"));
            Assert.Equal("OK", app.Impostazione("isTutorialVisto"));
        }

        [Fact]
        public void PosizioneManuale_SalvataERilettaConLaVirgolaDecimale()
        {
            // Under the Italian locale the position is saved with decimal commas. After a restart
            // it must still be read back, and the value for Torino then shows as 0,135.
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto(), "it_IT.UTF-8");
            app.Fai("tap ButtCercaCitta");
            app.Fai("type NomeCitta Torino");
            app.Attendi("Label:  TO", 5);
            app.Fai("tap Torino");
            Assert.Equal("45,0703#7,6869#Torino", app.Impostazione("PosizioneCorrenteManuale"));

            app.Riavvia();
            Assert.Contains("Image Selettore_Puls1: leva_d_1.png", app.Schermo);
            app.Attendi("Label LabValoreRadiazione: 0,135");
            Assert.Contains("Label LabNomeCitta: Torino", app.Schermo);
        }

        [Fact]
        public void CercaCitta_PuntiCaldiNellaLinguaSalvataECampoVuotoNonCerca()
        {
            // With Lingua = ja, the search page lists the points of interest in Japanese before
            // anything is typed.
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Lingua", "ja"));
            app.Attendi("Label LabNomeCitta: Roma");
            app.Fai("tap ButtCercaCitta");
            Assert.Matches("Label: チェルノブイリ\\nLabel:  HOTPOINT\\n", app.Schermo);

            app.Fai("type NomeCitta Roma");
            app.Attendi("Label:  RM", 5);
            // A type command with no text empties the field; the earlier Roma results must stay
            // and no wait indicator may appear, so an empty field starts no search.
            app.Fai("type NomeCitta");
            Assert.Contains("Label: Roma\nLabel:  RM", app.Fai("wait 3"));
            Assert.DoesNotContain("ActivityIndicator IconaWait", app.Schermo);
        }
    }
}
