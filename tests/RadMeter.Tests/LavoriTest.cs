/*
 * End-to-end tests that each start the app in its own process through AppSulTelefono, drive it
 * with text commands such as tap, swipe, type, pick, wait, back, home and open, and check the text
 * dump of the screen and the saved preferences. Lavori holds two helpers, also used by the
 * in-process tests: settings that skip the tutorial, and a parser for the needle angle. Every test
 * holds its app in a using declaration, so each app gets a fresh storage folder and is quit when
 * the test ends. Attendi polls in half-second waits, so the assertions after it read the screen
 * from its last poll.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace RadMeter.Tests
{
    /// <summary>
    /// One test for each job of the app, started as the README starts it and driven by touches.
    /// </summary>
    static class Lavori
    {
        /// <summary>
        /// Settings of an app whose tutorial was seen, with more key/value pairs.
        /// </summary>
        public static Dictionary<string, string> Visto(params string[] coppie)
        {
            // Every call starts from a tutorial marked seen with GPS as the position source, so
            // the app opens on the meter; later pairs can overwrite either key.
            var impostazioni = new Dictionary<string, string> { ["isTutorialVisto"] = "OK", ["Selettore1"] = "GPS" };
            // coppie is read as key, value, key, value, and an odd count throws
            // IndexOutOfRangeException on the last key; Visto("Selettore2", "ON") adds the single
            // key Selettore2 = ON.
            for (int i = 0; i < coppie.Length; i += 2)
                impostazioni[coppie[i]] = coppie[i + 1];
            return impostazioni;
        }

        public static double Rotazione(string schermo) =>
            double.Parse(Regex.Match(schermo, @"Image Lancetta: \S+ rotation (-?[\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public class LavoriMisuratoreTest
    {
        [Fact]
        public void PrimoAvvio_TutorialPoiMisuratore()
        {
            // With the Italian locale and no saved language, both the tutorial text and the Lingua
            // saved at the end follow the system language.
            using var app = new AppSulTelefono(lingua: "it_IT.UTF-8");
            Assert.Contains("== Tutorial > ContentPage ==", app.Schermo);
            Assert.Contains("Label Step1_desc: Lo strumento", app.Schermo);
            // Four swipes reach the last tutorial step with the closing label; the fifth leaves
            // the tutorial and must have saved the three keys checked below.
            for (int i = 0; i < 4; i++)
                app.Fai("swipe");
            Assert.Contains("Label ChiudiTutorial: ", app.Schermo);
            Assert.Contains("== MainPage ==", app.Fai("swipe"));
            Assert.Equal("OK", app.Impostazione("isTutorialVisto"));
            Assert.Equal("GPS", app.Impostazione("Selettore1"));
            Assert.Equal("it", app.Impostazione("Lingua"));

            // After a restart on the same storage, the saved flag skips the tutorial and opens the
            // meter directly.
            Assert.Contains("== MainPage ==", app.Riavvia());
        }

        [Fact]
        public void MisuratoreSuGps_MostraValoreLuogoLancettaETono()
        {
            // Selettore2 = ON turns the sound on from the start, so the looping tone is expected
            // without any tap.
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Selettore2", "ON"));
            app.Attendi("Label LabNomeCitta: Roma");
            Assert.Contains("Label LabValoreRadiazione: 0.118", app.Schermo);
            Assert.Contains("Image Led: quadrante_led_off_1.png", app.Schermo);
            Assert.Contains("Sound: v_0_1 loop playing", app.Schermo);
            // The needle turns over time, so the test waits 1.2 s before reading it; the expected
            // angle is -55 plus 18 per unit, and 0.118 gives -52.876, checked to one decimal
            // place.
            Assert.Equal(-55 + 0.118 * 18, Lavori.Rotazione(app.Fai("wait 1.2")), 1);
        }

        [Fact]
        public void GpsSpento_AvvisoESiApreImpostazioniApp()
        {
            // A null fix becomes an empty RADMETER_GPS, so location is off: the meter shows no
            // value and offers to open the settings.
            using var app = new AppSulTelefono(null, Lavori.Visto());
            app.Attendi("Alert: GPS not active");
            Assert.Contains("Label LabValoreRadiazione: -.---", app.Schermo);
            // Answering yes must start the app-details settings screen for the package, and no new
            // alert may follow in the next 4 s.
            Assert.Contains("* Intent started: {android.settings.APPLICATION_DETAILS_SETTINGS package:it.radmeter NewTask}", app.Fai("answer yes"));
            Assert.DoesNotContain("Alert:", app.Fai("wait 4"));

            // No position source saved: the switch shows the manual position, and the meter keeps to it.
            using var senzaScelta = new AppSulTelefono(null, new Dictionary<string, string> { ["isTutorialVisto"] = "OK" });
            // Unlike the case above, where GPS is saved, no alert appears, and after 3 s the
            // switch shows the manual lever image.
            Assert.Contains("Image Selettore_Puls1: leva_d_1.png", senzaScelta.Fai("wait 3"));
            Assert.DoesNotContain("Alert:", senzaScelta.Schermo);
        }

        [Fact]
        public void Selettore_PosizioneManualeSalvataEPoiGps()
        {
            // A manual position is already saved, so the first tap on the switch moves to it
            // directly instead of opening the city search as in
            // CercaCitta_TrovaEScegliePosizioneManuale.
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("PosizioneCorrenteManuale", "45.0703#7.6869#Torino"));
            app.Attendi("Label LabNomeCitta: Roma");

            app.Fai("tap Selettore_Puls1");
            Assert.Contains("Image Selettore_Puls1: leva_d_1.png", app.Schermo);
            // Right after switching, the value is blanked to -.--- until the value for Torino
            // arrives.
            Assert.Contains("Label LabValoreRadiazione: -.---", app.Schermo);
            Assert.Equal("MANUALE", app.Impostazione("Selettore1"));
            app.Attendi("Label LabValoreRadiazione: 0.135");
            Assert.Contains("Label LabNomeCitta: Torino", app.Schermo);

            // A second tap returns to GPS, and the value for Roma comes back.
            app.Fai("tap Selettore_Puls1");
            Assert.Equal("GPS", app.Impostazione("Selettore1"));
            app.Attendi("Label LabNomeCitta: Roma");
            Assert.Contains("Label LabValoreRadiazione: 0.118", app.Schermo);
        }

        [Fact]
        public void CercaCitta_TrovaEScegliePosizioneManuale()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            app.Attendi("Label LabNomeCitta: Roma");
            // With no manual position saved, the tap opens the city search with an empty field
            // showing its placeholder.
            app.Fai("tap Selettore_Puls1");
            Assert.Contains("== CercaCitta ==", app.Schermo);
            Assert.Contains("Entry NomeCitta: \"\" (Search city)", app.Schermo);

            // Typing a prefix starts the search with no button. Results appear within 5 s as a
            // name label followed by a label starting with a space.
            app.Fai("type NomeCitta Tor");
            app.Attendi("Label: Torino", 5);
            Assert.Contains("Label:  TO", app.Schermo);

            // Tapping a result closes the search and saves MANUALE together with the position as
            // latitude#longitude#name, with decimal points under en_US.
            Assert.Contains("== MainPage ==", app.Fai("tap Torino"));
            Assert.Equal("MANUALE", app.Impostazione("Selettore1"));
            Assert.Equal("45.0703#7.6869#Torino", app.Impostazione("PosizioneCorrenteManuale"));
            app.Attendi("Label LabValoreRadiazione: 0.135");
            Assert.Contains("Label LabNomeCitta: Torino", app.Schermo);
        }

        [Fact]
        public void SelettoreAudio_SpegneERiaccendeIlTonoSalvato()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            app.Attendi("Label LabNomeCitta: Roma");
            // Selettore2 is not in these settings, so no tone plays until the switch is tapped.
            Assert.DoesNotContain("loop playing", app.Schermo);

            app.Fai("tap Selettore_Puls2");
            Assert.Contains("Image Selettore_Puls2: selettore_on_1.png", app.Schermo);
            Assert.Equal("ON", app.Impostazione("Selettore2"));
            // The tone may start a moment after the tap, hence up to 3 s of waiting.
            Assert.Contains("Sound: v_0_1 loop playing", app.Attendi("Sound: v_0_1 loop playing", 3));

            // The saved ON must survive a restart: the switch image and the tone come back without
            // a tap.
            app.Riavvia();
            Assert.Contains("Image Selettore_Puls2: selettore_on_1.png", app.Schermo);
            app.Attendi("Sound: v_0_1 loop playing");

            app.Fai("tap Selettore_Puls2");
            Assert.Equal("OFF", app.Impostazione("Selettore2"));
            // After OFF, 1.5 s without a playing loop shows that the tone really stopped.
            Assert.DoesNotContain("loop playing", app.Fai("wait 1.5"));
        }

        [Fact]
        public void Allarme_FondoScalaPoiTornaIlValore()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Selettore2", "ON"));
            app.Attendi("Sound: v_0_1 loop playing");

            // A tap on the main panel drives the needle to the top of its scale, 52.9 degrees,
            // with the led on and the over-range tone.
            app.Fai("tap RiquadroPrincipale");
            Assert.Equal(52.9, Lavori.Rotazione(app.Schermo), 1);
            Assert.Contains("Image Led: quadrante_led_on_1.png", app.Schermo);
            Assert.Contains("Sound: v_5_over loop playing", app.Schermo);

            // The alarm is temporary: within 4 s the normal tone returns, and 2.5 s later the led
            // is off and the needle is back at the angle for 0.118.
            app.Attendi("Sound: v_0_1 loop playing", 4);
            Assert.Contains("Image Led: quadrante_led_off_1.png", app.Fai("wait 2.5"));
            Assert.Equal(-55 + 0.118 * 18, Lavori.Rotazione(app.Schermo), 1);
        }
    }

    public class LavoriPagineTest
    {
        /// <summary>
        /// The plant rows shown: status icon, then arrow.
        /// </summary>
        static int Righe(string schermo) => Regex.Matches(schermo, @"Image: ico_centrale_(on|off|build)\.png\nImage: freccia_grigia").Count;

        [Fact]
        public void Foto_RitagliaDisegnaECondivideIlPng()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            app.Attendi("Label LabNomeCitta: Roma");
            // The screen must report a 600x600 photo being cropped and the canvas painted at
            // 1080x1080 pixels.
            app.Fai("tap ButtScattaFoto");
            Assert.Contains("== Foto ==", app.Schermo);
            Assert.Contains("* Camera: photo 600x600 cropped to", app.Schermo);
            Assert.Contains("SKCanvasView canvasView: painted 1080x1080", app.Schermo);

            string condivisa = Path.Combine(app.Cartella, "storage", "Temp", "tempfile.jpg");
            Assert.Contains("* Intent started: {android.intent.action.CHOOSER INTENT={android.intent.action.SEND image/* TEXT=Radiation Scan Pro STREAM=file://" + condivisa + "} TITLE=Sharing}", app.Fai("tap ButtShare"));
            using var png = SkiaSharp.SKBitmap.Decode(condivisa);
            Assert.Equal(1080, png.Width);
            Assert.Equal(1080, png.Height);
            // The texts are drawn nearly black over the photo, which has no black.
            Assert.True(png.Pixels.Count(p => p.Red < 40 && p.Green < 40 && p.Blue < 40) > 1000);
        }

        [Fact]
        public void ListaCentrali_OrdinataPerDistanzaFinoAllUltima()
        {
            // Lingua = it gives the Italian heading. The list loads in pages: 20 rows at first, 30
            // after one scroll and all 36 after a second, with the loading indicator after the
            // last plant.
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Lingua", "it"));
            app.Attendi("Label LabNomeCitta: Roma");
            app.Fai("tap ButtCentrali");
            string schermo = app.Fai("wait 1");
            // Assert.Matches takes a regular expression, so the heading and rows are matched as
            // consecutive screen lines.
            Assert.Matches("Label LabPuntidiInteresse: Punti di interesse\\nLabel: 1,701 km\\nLabel: Černobyl'\\n", schermo);
            Assert.Matches("Label: 59 km\\nLabel: Latina\\nImage: ico_centrale_off.png", schermo);
            Assert.Equal(20, Righe(schermo));
            app.Fai("scroll MyScroll");
            Assert.Equal(30, Righe(app.Fai("wait 1")));
            app.Fai("scroll MyScroll");
            schermo = app.Fai("wait 1");
            Assert.Equal(36, Righe(schermo));
            Assert.Matches("Label: 10,214 km\\nLabel: Diablo Canyon\\nImage: ico_centrale_on.png\\nImage: freccia_grigia.png\\nActivityIndicator", schermo);

            // Tapping a plant in the list opens the map with that single pin.
            schermo = app.Fai("tap Diablo Canyon");
            Assert.Contains("== Mappa ==", schermo);
            Assert.Contains("1 pins: Diablo Canyon", schermo);
        }

        [Fact]
        public void MappaTutteLeCentrali_PinPannelloEValore()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            app.Attendi("Label LabNomeCitta: Roma");
            app.Fai("tap ButtMap");
            // The map opens in Satellite view on the GPS fix with a 500 km radius and all 36
            // plants as pins; before any pin is chosen, asking for the value gives -.---.
            Assert.Contains("Map MappaGoogle: Satellite, region 41.900,12.500 radius 500 km, 36 pins: Caorso; Trino;", app.Schermo);
            Assert.Contains("Label LabValore: -.---", app.Fai("tap ButtGetValore"));

            // Tapping the Caorso pin fills the panel and downloads its value: 0.106 picks
            // ind_2.png, and the distance from the fix is 411 Km.
            app.Fai("tap Caorso");
            app.Attendi("LabValore: 0.106");
            foreach (string riga in new[] { "NomeCentrale: CAORSO", "LabLuogo: Italy", "LabStato: Decommissioned", "LabMW: 860 MW", "LabReattori: 1 units", "LabDistanza: 411 Km", "ImgScala: ind_2.png", "LabValore: 0.106" })
                Assert.Contains(riga, app.Schermo);
            // Asking again keeps the same value for the selected plant.
            app.Fai("tap ButtGetValore");
            app.Attendi("Label LabValore: 0.106");
        }

        [Fact]
        public void MappaDiUnPuntoCaldo_PinA2KmPannelloEValore()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            app.Attendi("Label LabNomeCitta: Roma");
            app.Fai("tap ButtCentrali");
            // A point of interest opened from the list centres the map on it with a 2 km radius
            // and one pin, and loads its value without a further tap.
            app.Fai("tap Fukushima Daiichi");
            app.Attendi("Label LabValore: 0.399");
            Assert.Contains("Map MappaGoogle: Satellite, region 37.421,141.033 radius 2 km, 1 pins: Fukushima Daiichi", app.Schermo);
            foreach (string riga in new[] { "NomeCentrale: FUKUSHIMA DAIICHI", "LabLuogo: Points of interest", "LabStato: Decommissioned", "LabDistanza: 9,768 Km", "ImgScala: ind_4.png" })
                Assert.Contains(riga, app.Schermo);
        }

        [Fact]
        public void Legenda_SiApreDallaBarra()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            app.Fai("tap ButtInfo");
            Assert.Contains("== Legenda ==", app.Schermo);
            Assert.Contains("Label LabLegenda: Legend\nImage ImgLegenda: legenda.png", app.Schermo);
        }

        [Fact]
        public void Impostazioni_LinguaSkinVersioneAggiornamentoInformazioni()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            app.Fai("tap ButtImpostazioni");
            Assert.Contains("Label Lab_version: Ver. 1.0\nLabel Lab_build:  (build 1) ", app.Schermo);

            // Index 6 of the language picker is Deutsch and saves de; the settings page is
            // translated at once, without being reopened.
            app.Fai("pick PicketLanguage 6");
            Assert.Equal("de", app.Impostazione("Lingua"));
            Assert.Contains("Label LabImpostazioni: Einstellungen", app.Schermo);
            Assert.Contains("Picker PicketLanguage: Deutsch", app.Schermo);

            // The update entry opens the store page of the app.
            Assert.Contains("* URI opened: https://play.google.com/store/apps/details?id=it.lanbenix.radiationscanpro", app.Fai("tap Aggiornamento"));
            app.Fai("tap ButtInformazioni");
            Assert.Contains("== Informazioni ==\nImage Header_logo: logo_header.png\nLabel LabInformazioni: Informationen\nLabel LabDisclaimer: ", app.Schermo);
            // Back from the information page returns to settings, not to the meter.
            Assert.Contains("== Impostazioni ==", app.Fai("back"));

            // Choosing skin 2 marks its dot and saves Skin = 2. Back on settings the skin name
            // shows, and the meter then uses the _2 images for the needle and the value
            // background.
            app.Fai("tap ButtCambiaSkin");
            Assert.Contains("Image Skin_Sel2: puntino_selected.png", app.Fai("tap Skin2"));
            Assert.Equal("2", app.Impostazione("Skin"));
            Assert.Contains("Label Lab_skin_sel: SOVIET 1956", app.Fai("tap Back"));
            app.Fai("tap ButtGieger");
            Assert.Contains("Image Lancetta: lancetta_r_2.png", app.Schermo);
            Assert.Contains("Image ImgSfondoValori: sfondo_valori_2.png", app.Schermo);
        }

        [Fact]
        public void Navigazione_BarraIndietroEStopDelSuono()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Selettore2", "ON"));
            // Each bar button opens its page and back returns to the meter. Then the buttons are
            // chained, each page opening the next, and ButtGieger returns to the meter.
            foreach (var (pulsante, pagina) in new[] { ("ButtMap", "Mappa"), ("ButtCentrali", "ListaCentrali"), ("ButtInfo", "Legenda"), ("ButtImpostazioni", "Impostazioni") })
            {
                Assert.Contains("== " + pagina + " ==", app.Fai("tap " + pulsante));
                Assert.Contains("== MainPage ==", app.Fai("back"));
            }
            Assert.Contains("== Impostazioni ==", app.Fai("tap ButtImpostazioni"));
            Assert.Contains("== Legenda ==", app.Fai("tap ButtInfo"));
            Assert.Contains("== ListaCentrali ==", app.Fai("tap ButtCentrali"));
            Assert.Contains("== Mappa ==", app.Fai("tap ButtMap"));
            Assert.Contains("== MainPage ==", app.Fai("tap ButtGieger"));

            app.Attendi("Sound: v_0_1 loop playing");
            // Leaving the meter with back stops the looping tone.
            Assert.Contains("Sound: v_0_1 loop stopped", app.Fai("back"));
        }
    }

    public class LavoriPubblicitaTest
    {
        [Fact]
        public void Pubblicita_InterstizialeAllAvvioEOgniMinutoEBanner()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto());
            // An interstitial and a banner show at start. No interstitial follows for 55 s, then
            // one appears within the next 10 s, so they come about once a minute.
            Assert.Contains("* Ad interstitial shown: ADMOB_ANDROID_INTERSTITIAL_ID", app.Schermo);
            Assert.Contains("* Ad banner shown: ADMOB_ANDROID_BANNER_ID", app.Schermo);
            Assert.DoesNotContain("Ad interstitial", app.Fai("wait 55"));
            Assert.Contains("* Ad interstitial shown: ADMOB_ANDROID_INTERSTITIAL_ID", app.Attendi("Ad interstitial", 10));
        }
    }

    public class LavoriSonnoTest
    {
        [Fact]
        public void SonnoERipresa_SuonoEPubblicitaInPausa()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Selettore2", "ON"));
            app.Attendi("Sound: v_0_1 loop playing");
            // home sends the app to the background and stops the tone. 65 s then pass with no
            // interstitial, and open brings the app back and restarts the tone.
            Assert.Contains("Sound: v_0_1 loop stopped", app.Fai("home"));
            Assert.DoesNotContain("Ad interstitial", app.Fai("wait 65"));
            Assert.Contains("Sound: v_0_1 loop playing", app.Fai("open"));
        }
    }
}
