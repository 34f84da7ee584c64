// The launcher: starts the app on the host, prints the screen, then takes one typed touch a line
// (tap, type, pick, swipe, scroll, back, answer, wait, home, open) until quit or the end of input.
using System;

namespace Telefono
{
    static class Program
    {
        static void Main()
        {
            var telefono = new Lanciatore();
            Console.Write(telefono.Avvia());
            string riga;
            while ((riga = Console.ReadLine()) != null && riga.Trim() != "quit")
                Console.Write(telefono.Esegui(riga));
        }
    }
}
