using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RadMeter.Entita;

namespace RadMeter
{
    /// <summary>
    /// Requests to the radiation server, whose address is the RADMETER_SERVER setting. A failed
    /// request leaves the data as it was.
    /// </summary>
    public static class WebService
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        static Task<string> Chiedi(string richiesta, params object[] valori)
        {
            string server = Environment.GetEnvironmentVariable("RADMETER_SERVER");
            return client.GetStringAsync(new Uri(new Uri(server), string.Format(CultureInfo.InvariantCulture, richiesta, valori)));
        }

        /// <summary>
        /// Realtime stations, plants, test sites and hot points, into DatiSensori.ListaDatiServer.
        /// </summary>
        public static async Task getAllDatiLANBENIX()
        {
            try
            {
                DatiSensori.ListaDatiServer = JsonConvert.DeserializeObject<RadObject>(await Chiedi("dati"));
                DatiSensori.isDatiServerAggiornati = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The meter's dose rate at the point. Always clears isScaricamentoDatiInCorso, so the
        /// next download can start.
        /// </summary>
        public static async Task getRadiazioneLANBENIX(double lat, double lon, bool isPerMisuratore)
        {
            await getRadiazioneFFZ(lat, lon, isPerMisuratore);
            MainPage.isScaricamentoDatiInCorso = false;
        }

        /// <summary>
        /// Dose rate at the point in µSv/h, 0 when it cannot be had. Only with isPerMisuratore is it
        /// stored as the meter's value, with the range when the reply has it.
        /// </summary>
        public static async Task<double> getRadiazioneFFZ(double lat, double lon, bool isPerMisuratore)
        {
            try
            {
                JObject risposta = JObject.Parse(await Chiedi("radiazione?lat={0}&lon={1}", lat, lon));
                double medio = (double)risposta["medio"];
                if (isPerMisuratore)
                {
                    DatiSensori.ms_medio = medio;
                    if (risposta["min"] != null)
                        DatiSensori.ms_min = (double)risposta["min"];
                    if (risposta["max"] != null)
                        DatiSensori.ms_max = (double)risposta["max"];
                    DatiSensori.isDatiRadiazioneAggiornati = true;
                }
                return medio;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static async Task<List<CittaClass>> RicercaCitta(string chiave)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<CittaClass>>(await Chiedi("citta?nome={0}", Uri.EscapeDataString(chiave)));
            }
            catch (Exception)
            {
                return new List<CittaClass>();
            }
        }

        /// <summary>
        /// Name of the place nearest the point, "" when it cannot be had.
        /// </summary>
        public static async Task<string> getNomeCitta(double lat, double lon)
        {
            try
            {
                return (string)JObject.Parse(await Chiedi("luogo?lat={0}&lon={1}", lat, lon))["name"] ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
