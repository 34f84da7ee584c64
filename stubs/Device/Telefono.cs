// Part of the host (the phone) that every stand-in shares: its settings, read from environment
// variables with defaults on this machine, and the events that the host screen shows.
using System;
using System.Collections.Generic;
using System.IO;

namespace Telefono
{
    public static class Ambiente
    {
        public static string Leggi(string nome, string predefinito)
        {
            string valore = Environment.GetEnvironmentVariable(nome);
            return string.IsNullOrEmpty(valore) ? predefinito : valore;
        }

        /// <summary>
        /// The phone's storage: RADMETER_DATI, else a folder in the user's data folder.
        /// </summary>
        public static string Cartella
        {
            get
            {
                string predefinita = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RadMeter");
                return Directory.CreateDirectory(Leggi("RADMETER_DATI", predefinita)).FullName;
            }
        }
    }

    public static class Schermo
    {
        static readonly List<string> eventi = new List<string>();

        public static void Evento(string testo)
        {
            lock (eventi)
                eventi.Add(testo);
        }

        /// <summary>
        /// The events since the last call.
        /// </summary>
        public static List<string> Prendi()
        {
            lock (eventi)
            {
                var copia = new List<string>(eventi);
                eventi.Clear();
                return copia;
            }
        }
    }
}
