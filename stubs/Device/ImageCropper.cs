// Stand-in for Stormlion.ImageCropper (not served here): the camera and the cropper. The photo is
// the image file RADMETER_FOTO (foto.png beside the host by default); it is cropped to the aspect
// ratio with SkiaSharp and written to the phone's storage, and Success gets the file's path.
using System;
using System.IO;
using SkiaSharp;
using Telefono;
using Xamarin.Forms;

namespace Stormlion.ImageCropper
{
    public class ImageCropper
    {
        public enum CropShapeType { Rectangle, Oval }

        public int AspectRatioX { get; set; }
        public int AspectRatioY { get; set; }
        public CropShapeType CropShape { get; set; }
        public Action<string> Success { get; set; }

        public void Show(Page page)
        {
            string foto = Ambiente.Leggi("RADMETER_FOTO", Path.Combine(AppContext.BaseDirectory, "foto.png"));
            using (SKBitmap scatto = SKBitmap.Decode(foto))
            {
                if (scatto == null)
                {
                    Schermo.Evento("Camera: no photo at " + foto);
                    return;
                }

                // The largest centred rectangle of the aspect ratio.
                double rapporto = AspectRatioX > 0 && AspectRatioY > 0 ? (double)AspectRatioX / AspectRatioY : (double)scatto.Width / scatto.Height;
                int larghezza = (int)Math.Min(scatto.Width, scatto.Height * rapporto);
                int altezza = (int)Math.Min(scatto.Height, larghezza / rapporto);
                var ritaglio = SKRectI.Create((scatto.Width - larghezza) / 2, (scatto.Height - altezza) / 2, larghezza, altezza);

                string percorso = Path.Combine(Directory.CreateDirectory(Path.Combine(Ambiente.Cartella, "cache")).FullName, "cropped_" + DateTime.Now.Ticks + ".png");
                using (SKImage immagine = SKImage.FromBitmap(scatto))
                using (SKImage ritagliata = immagine.Subset(ritaglio))
                using (SKData png = ritagliata.Encode(SKEncodedImageFormat.Png, 100))
                using (FileStream file = File.Create(percorso))
                {
                    png.SaveTo(file);
                }
                Schermo.Evento("Camera: photo " + larghezza + "x" + altezza + " cropped to " + percorso);
                Success?.Invoke(percorso);
            }
        }
    }
}
