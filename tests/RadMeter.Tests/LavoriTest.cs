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
            var impostazioni = new Dictionary<string, string> { ["isTutorialVisto"] = "OK", ["Selettore1"] = "GPS" };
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
            using var app = new AppSulTelefono(lingua: "it_IT.UTF-8");
            Assert.Contains("== Tutorial > ContentPage ==", app.Schermo);
            Assert.Contains("Label Step1_desc: Lo strumento", app.Schermo);
            for (int i = 0; i < 4; i++)
                app.Fai("swipe");
            Assert.Contains("Label ChiudiTutorial: ", app.Schermo);
            Assert.Contains("== MainPage ==", app.Fai("swipe"));
            Assert.Equal("OK", app.Impostazione("isTutorialVisto"));
            Assert.Equal("GPS", app.Impostazione("Selettore1"));
            Assert.Equal("it", app.Impostazione("Lingua"));

            Assert.Contains("== MainPage ==", app.Riavvia());
        }

        [Fact]
        public void MisuratoreSuGps_MostraValoreLuogoLancettaETono()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Selettore2", "ON"));
            app.Attendi("Label LabNomeCitta: Roma");
            Assert.Contains("Label LabValoreRadiazione: 0.118", app.Schermo);
            Assert.Contains("Image Led: quadrante_led_off_1.png", app.Schermo);
            Assert.Contains("Sound: v_0_1 loop playing", app.Schermo);
            Assert.Equal(-55 + 0.118 * 18, Lavori.Rotazione(app.Fai("wait 1.2")), 1);
        }

        [Fact]
        public void GpsSpento_AvvisoESiApreImpostazioniApp()
        {
            using var app = new AppSulTelefono(null, Lavori.Visto());
            app.Attendi("Alert: GPS not active");
            Assert.Contains("Label LabValoreRadiazione: -.---", app.Schermo);
            Assert.Contains("* Intent started: {android.settings.APPLICATION_DETAILS_SETTINGS package:it.radmeter NewTask}", app.Fai("answer yes"));
            Assert.DoesNotContain("Alert:", app.Fai("wait 4"));
        }

        [Fact]
        public void Selettore_PosizioneManualeSalvataEPoiGps()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("PosizioneCorrenteManuale", "45.0703#7.6869#Torino"));
            app.Attendi("Label LabNomeCitta: Roma");

            app.Fai("tap Selettore_Puls1");
            Assert.Contains("Image Selettore_Puls1: leva_d_1.png", app.Schermo);
            Assert.Contains("Label LabValoreRadiazione: -.---", app.Schermo);
            Assert.Equal("MANUALE", app.Impostazione("Selettore1"));
            app.Attendi("Label LabValoreRadiazione: 0.135");
            Assert.Contains("Label LabNomeCitta: Torino", app.Schermo);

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
            app.Fai("tap ButtCercaCitta");
            Assert.Contains("== CercaCitta ==", app.Schermo);
            Assert.Contains("Entry NomeCitta: \"\" (Search city)", app.Schermo);

            app.Fai("type NomeCitta Tor");
            app.Attendi("Label: Torino", 5);
            Assert.Contains("Label:  TO", app.Schermo);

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
            Assert.DoesNotContain("loop playing", app.Schermo);

            app.Fai("tap Selettore_Puls2");
            Assert.Contains("Image Selettore_Puls2: selettore_on_1.png", app.Schermo);
            Assert.Equal("ON", app.Impostazione("Selettore2"));
            Assert.Contains("Sound: v_0_1 loop playing", app.Attendi("Sound: v_0_1 loop playing", 3));

            app.Riavvia();
            Assert.Contains("Image Selettore_Puls2: selettore_on_1.png", app.Schermo);
            app.Attendi("Sound: v_0_1 loop playing");

            app.Fai("tap Selettore_Puls2");
            Assert.Equal("OFF", app.Impostazione("Selettore2"));
            Assert.DoesNotContain("loop playing", app.Fai("wait 1.5"));
        }

        [Fact]
        public void Allarme_FondoScalaPoiTornaIlValore()
        {
            using var app = new AppSulTelefono("41.9,12.5", Lavori.Visto("Selettore2", "ON"));
            app.Attendi("Sound: v_0_1 loop playing");

            app.Fai("tap RiquadroPrincipale");
            Assert.Equal(52.9, Lavori.Rotazione(app.Schermo), 1);
            Assert.Contains("Image Led: quadrante_led_on_1.png", app.Schermo);
            Assert.Contains("Sound: v_5_over loop playing", app.Schermo);

            app.Attendi("Sound: v_0_1 loop playing", 4);
            Assert.Contains("Image Led: quadrante_led_off_1.png", app.Fai("wait 2.5"));
            Assert.Equal(-55 + 0.118 * 18, Lavori.Rotazione(app.Schermo), 1);
        }
    }
}
