// Stand-in for the RadMeter app's web service, which can't be had here: it serves the app's
// requests from a small data file (dati.json) and computes every answer when it is asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace RadMeter.Server
{
    public static class Server
    {
        private const double RaggioTerraKm = 6371.0;
        private const double RaggioMassimoKm = 500.0;
        private const int MassimoStazioni = 5;
        private const int MassimoCitta = 20;
        private static readonly string[] ChiaviDati = { "realtime", "powerplants", "testsites", "hotpoints" };
        private static readonly JsonSerializerOptions OpzioniJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private sealed class Punto
        {
            public string Nome, Provincia;
            public double Lat, Lon, USvh;
        }

        private sealed class Dati
        {
            public JsonElement Radice;
            public List<Punto> Stazioni = new List<Punto>(), Citta = new List<Punto>();
        }

        private sealed class RichiestaErrata : Exception
        {
        }

        static void Main(string[] args)
        {
            int porta;
            if (!int.TryParse(Environment.GetEnvironmentVariable("RADMETER_PORTA"), NumberStyles.Integer, CultureInfo.InvariantCulture, out porta))
            {
                porta = 8765;
            }
            Avvia(porta, args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "dati.json"));
            Console.WriteLine("server on http://127.0.0.1:" + porta.ToString(CultureInfo.InvariantCulture) + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Avvia(int porta, string fileDati)
        {
            Dati dati = CaricaDati(fileDati);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + porta.ToString(CultureInfo.InvariantCulture) + "/");
            listener.Start();
            new Thread(() => Ascolta(listener, dati)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Ascolta(HttpListener listener, Dati dati)
        {
            try
            {
                while (true)
                {
                    HttpListenerContext contesto = listener.GetContext();
                    Task.Run(() => Rispondi(contesto, dati));
                }
            }
            catch (Exception)
            {
                // Stop() or Close() makes GetContext throw: the listening loop ends here.
            }
        }

        private static Dati CaricaDati(string fileDati)
        {
            using (JsonDocument documento = JsonDocument.Parse(File.ReadAllText(fileDati, Encoding.UTF8)))
            {
                Dati dati = new Dati { Radice = documento.RootElement.Clone() };
                foreach (JsonElement s in Elenco(dati.Radice, "realtime"))
                {
                    // Only offline == 0 is online; a record without the field counts as online.
                    if (!s.TryGetProperty("offline", out JsonElement offline) || offline.GetInt32() == 0)
                    {
                        dati.Stazioni.Add(new Punto { Lat = s.GetProperty("latitude").GetDouble(), Lon = s.GetProperty("longitude").GetDouble(), USvh = s.GetProperty("uSvh").GetDouble() });
                    }
                }
                foreach (JsonElement c in Elenco(dati.Radice, "citta"))
                {
                    dati.Citta.Add(new Punto { Nome = c.GetProperty("name").GetString(), Provincia = c.GetProperty("provincia").GetString(), Lat = c.GetProperty("latitude").GetDouble(), Lon = c.GetProperty("longitude").GetDouble() });
                }
                return dati;
            }
        }

        private static List<JsonElement> Elenco(JsonElement radice, string chiave)
        {
            bool presente = radice.TryGetProperty(chiave, out JsonElement elenco) && elenco.ValueKind == JsonValueKind.Array;
            return presente ? elenco.EnumerateArray().ToList() : new List<JsonElement>();
        }

        private static void Rispondi(HttpListenerContext contesto, Dati dati)
        {
            int stato;
            byte[] corpo;
            try
            {
                stato = CalcolaRisposta(contesto.Request, dati, out object risposta);
                corpo = JsonSerializer.SerializeToUtf8Bytes(risposta, OpzioniJson);
            }
            catch (Exception e)
            {
                stato = e is RichiestaErrata ? 400 : 500;
                corpo = JsonSerializer.SerializeToUtf8Bytes(new { errore = stato == 400 ? "richiesta non valida" : "errore interno" });
            }
            try
            {
                contesto.Response.StatusCode = stato;
                contesto.Response.ContentType = "application/json; charset=utf-8";
                contesto.Response.ContentLength64 = corpo.Length;
                contesto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                contesto.Response.Close();
            }
            catch (Exception)
            {
                contesto.Response.Abort();
            }
        }

        private static int CalcolaRisposta(HttpListenerRequest richiesta, Dati dati, out object risposta)
        {
            Dictionary<string, string> query = LeggiQuery(richiesta.Url.Query);
            string percorso = richiesta.HttpMethod == "GET" ? richiesta.Url.AbsolutePath : "";
            if (percorso == "/dati")
            {
                risposta = ChiaviDati.ToDictionary(chiave => chiave, chiave => Elenco(dati.Radice, chiave));
                return 200;
            }
            if (percorso == "/citta")
            {
                string nome = query.TryGetValue("nome", out string testo) ? testo.Trim() : "";
                risposta = dati.Citta
                    .Where(c => nome.Length > 0 && CultureInfo.InvariantCulture.CompareInfo.IndexOf(c.Nome, nome, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0)
                    .OrderBy(c => c.Nome, StringComparer.InvariantCultureIgnoreCase).Take(MassimoCitta)
                    .Select(c => new { name = c.Nome, latitude = c.Lat, longitude = c.Lon, provincia = c.Provincia }).ToList();
                return 200;
            }
            if (percorso == "/radiazione" || percorso == "/luogo")
            {
                double lat = LeggiNumero(query, "lat", 90), lon = LeggiNumero(query, "lon", 180);
                if (percorso == "/luogo" && dati.Citta.Count > 0)
                {
                    risposta = new { name = dati.Citta.OrderBy(c => DistanzaKm(lat, lon, c.Lat, c.Lon)).First().Nome };
                    return 200;
                }
                if (percorso == "/radiazione" && dati.Stazioni.Count > 0)
                {
                    // Online stations within RaggioMassimoKm (the MassimoStazioni nearest), else the nearest one.
                    List<Punto> ordinate = dati.Stazioni.OrderBy(s => DistanzaKm(lat, lon, s.Lat, s.Lon)).ToList();
                    List<Punto> usate = ordinate.Where(s => DistanzaKm(lat, lon, s.Lat, s.Lon) <= RaggioMassimoKm).Take(MassimoStazioni).ToList();
                    usate = usate.Count > 0 ? usate : ordinate.Take(1).ToList();
                    risposta = new { medio = CalcolaRadiazione(usate, lat, lon), min = usate.Min(s => s.USvh), max = usate.Max(s => s.USvh) };
                    return 200;
                }
            }
            risposta = new { errore = percorso == "/radiazione" ? "nessuna stazione online" : "risorsa non trovata" };
            return 404;
        }

        // Inverse-distance-weighted mean (weight 1/d); a station closer than 0.01 km gives its own value.
        private static double CalcolaRadiazione(List<Punto> stazioni, double lat, double lon)
        {
            double somma = 0, pesi = 0;
            foreach (Punto s in stazioni)
            {
                double d = DistanzaKm(lat, lon, s.Lat, s.Lon);
                if (d < 0.01)
                {
                    return s.USvh;
                }
                somma += s.USvh / d;
                pesi += 1 / d;
            }
            return somma / pesi;
        }

        private static double DistanzaKm(double lat1, double lon1, double lat2, double lon2)
        {
            double gradi = Math.PI / 180, dLat = (lat2 - lat1) * gradi, dLon = (lon2 - lon1) * gradi;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * gradi) * Math.Cos(lat2 * gradi) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * RaggioTerraKm * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        private static Dictionary<string, string> LeggiQuery(string testo)
        {
            Dictionary<string, string> query = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string coppia in testo.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parti = coppia.Replace('+', ' ').Split('=', 2);
                query[Uri.UnescapeDataString(parti[0])] = parti.Length > 1 ? Uri.UnescapeDataString(parti[1]) : "";
            }
            return query;
        }

        // A missing, unparsable, NaN or out of range (|valore| > limite) value is a bad request.
        private static double LeggiNumero(Dictionary<string, string> query, string chiave, double limite)
        {
            if (!query.TryGetValue(chiave, out string testo) || !double.TryParse(testo, NumberStyles.Float, CultureInfo.InvariantCulture, out double valore)
                || double.IsNaN(valore) || Math.Abs(valore) > limite)
            {
                throw new RichiestaErrata();
            }
            return valore;
        }
    }
}
