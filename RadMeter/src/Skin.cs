/*
 * Keeps the current skin number in shared static state and derives text colors and image file
 * names from it. Callers set the number with setSkin, then poll isSkinChanged to learn whether
 * colors and names must be fetched again. Each name getter joins a fixed prefix, the current
 * number and an extension.
 */
using System.Drawing;

namespace RadMeter
{
    public class Skin
    {
        public static int IDSKIN = 1;
        /// <summary>
        /// Last number seen by isSkinChanged. It starts equal to IDSKIN, so the first check reports
        /// no change.
        /// </summary>
        public static int IDSKIN_old = 1;

        /// <summary>
        /// IDSKIN_old is left to the change check, so setting the same ID twice in a row still
        /// reports the change.
        /// </summary>
        public static void setSkin(int ID)
        {
            IDSKIN = ID;
        }

        /// <summary>
        /// Returns true once per change, because it copies IDSKIN into IDSKIN_old. It compares
        /// values only, so setSkin(2) then setSkin(1) before a check reports nothing.
        /// </summary>
        public static bool isSkinChanged()
        {
            if (IDSKIN != IDSKIN_old)
            {
                IDSKIN_old = IDSKIN;
                return true;
            }
            return false;
        }

        public static Color getColoreTestoSuSfondo()
        {
            if (IDSKIN == 1) { return Color.FromArgb(0,0,0); }
            if (IDSKIN == 2) { return Color.FromArgb(229, 183, 110); }
            // Any number other than 1 or 2 falls back to skin 1's color.
            return Color.FromArgb(0, 0, 0);
        }

        public static Color getColoreTestoSuSfondoContrastoAlto()
        {
            if (IDSKIN == 1) { return Color.FromArgb(0, 0, 0); }
            if (IDSKIN == 2) { return Color.FromArgb(255, 255, 255); }
            return Color.FromArgb(0, 0, 0);
        }

        public static string getNomeSfondo()
        {
            // Skin 2 gives "sfondo_2.jpg". There is no range check, so -1 gives "sfondo_-1.jpg".
            return "sfondo_" + IDSKIN.ToString() + ".jpg";
        }

        public static string getNomeSelettore1_gps()
        {
            return "leva_s_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeSelettore1_man()
        {
            return "leva_d_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeSelettore2_on()
        {
            return "selettore_on_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeSelettore2_off()
        {
            return "selettore_off_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeCercaCitta()
        {
            return "ricerca_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeScattaFoto()
        {
            return "scattafoto_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeQuadrante()
        {
            return "quadrante_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeLancetta()
        {
            return "lancetta_r_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeQuadranteSpia_off()
        {
            return "quadrante_led_off_" + IDSKIN.ToString() + ".png";
        }

        public static string getNomeQuadranteSpia_on()
        {
            // Only the name at the top ends in .jpg; this and the other image names end in .png.
            return "quadrante_led_on_" + IDSKIN.ToString() + ".png";
        }
    }
}
