using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;

namespace RadMeter.Tests
{
    /// <summary>
    /// The app started as the README starts it: the host launcher with MainActivity in its own
    /// process, its storage in a new folder, against the server stand-in, which runs once in the tests.
    /// </summary>
    public sealed class AppSulTelefono : IDisposable
    {
        static readonly Lazy<string> server = new Lazy<string>(() =>
        {
            var libera = new TcpListener(IPAddress.Loopback, 0);
            libera.Start();
            int porta = ((IPEndPoint)libera.LocalEndpoint).Port;
            libera.Stop();
            RadMeter.Server.Server.Avvia(porta, Path.Combine(AppContext.BaseDirectory, "dati.json"));
            return "http://127.0.0.1:" + porta + "/";
        });

        public static string Server => server.Value;

        Process processo;

        /// <summary>
        /// gps is the fix ("lat,lon"), null for location off; impostazioni are saved before the start.
        /// </summary>
        public AppSulTelefono(string gps = "41.9,12.5", Dictionary<string, string> impostazioni = null, string lingua = "en_US.UTF-8")
        {
            Cartella = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "radmeter-" + Guid.NewGuid().ToString("N"))).FullName;
            if (impostazioni != null)
                File.WriteAllText(Path.Combine(Cartella, "preferences.json"), JsonConvert.SerializeObject(impostazioni));

            this.gps = gps;
            this.lingua = lingua;
            processo = Avvia();
        }

        readonly string gps, lingua;

        Process Avvia()
        {
            string cartellaHost = Path.GetDirectoryName(typeof(Telefono.Lanciatore).Assembly.Location);
            var avvio = new ProcessStartInfo("dotnet", "\"" + Path.Combine(cartellaHost, "RadMeterHost.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            avvio.Environment["RADMETER_DATI"] = Cartella;
            avvio.Environment["RADMETER_SERVER"] = Server;
            avvio.Environment["RADMETER_GPS"] = gps ?? "";
            avvio.Environment["LANG"] = lingua;
            avvio.Environment["LC_ALL"] = lingua;
            Process nuovo = Process.Start(avvio);
            Schermo = Leggi(nuovo);
            return nuovo;
        }

        /// <summary>
        /// Ends the app and starts it again on the same storage.
        /// </summary>
        public string Riavvia()
        {
            Chiudi();
            processo = Avvia();
            return Schermo;
        }

        public string Cartella { get; }

        /// <summary>
        /// The screen after the last touch.
        /// </summary>
        public string Schermo { get; private set; }

        public string Fai(string comando)
        {
            processo.StandardInput.WriteLine(comando);
            return Schermo = Leggi(processo);
        }

        /// <summary>
        /// Waits, half a second at a time, until the screen shows the text; at most secondi.
        /// </summary>
        public string Attendi(string testo, double secondi = 10)
        {
            for (double t = 0; t < secondi && !Schermo.Contains(testo); t += 0.5)
                Fai("wait 0.5");
            return Schermo;
        }

        public string Impostazione(string chiave)
        {
            var tutte = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Cartella, "preferences.json")));
            return tutte.TryGetValue(chiave, out string valore) ? valore : null;
        }

        static string Leggi(Process processo)
        {
            var testo = new StringBuilder();
            string riga;
            while ((riga = processo.StandardOutput.ReadLine()) != null && riga != "--")
                testo.AppendLine(riga);
            if (riga == null)
                throw new InvalidOperationException("The app stopped:\n" + testo);
            return testo.ToString();
        }

        void Chiudi()
        {
            processo.StandardInput.WriteLine("quit");
            if (!processo.WaitForExit(5000))
                processo.Kill();
        }

        public void Dispose()
        {
            Chiudi();
            Directory.Delete(Cartella, true);
        }
    }
}
