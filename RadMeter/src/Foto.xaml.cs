/*
 * Renders a square, shareable card on a Skia canvas. The photo passed in as a stream is decoded
 * and scaled to the screen width. An embedded PNG overlay is stretched over the whole surface, and
 * four text items (city name, average reading, unit, current date and time) are drawn on top. At
 * the end of each paint the surface is encoded to PNG and kept in static fields, which the share
 * button's tap handler later turns into bytes for the IShare dependency service. All image state
 * is static, so every instance of the page shares it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Foto : ContentPage
    {

        private static SKImageInfo info_img;
        /// <summary>
        /// Last successfully decoded photo, reused when a later paint gets null from decoding the
        /// stream.
        /// </summary>
        private static SKBitmap immagine_foto;
        /// <summary>
        /// PNG encoding of the last painted surface. CondividiFoto builds its share stream from
        /// this, so sharing needs at least one completed paint.
        /// </summary>
        private static SKData pngImage;

        /// <summary>
        /// Source photo stream, read on every paint. The parameterless constructor does not set it,
        /// so that page paints whatever stream an earlier instance left here.
        /// </summary>
        public static Stream imgstream;
        public static Stream img_conDati;

        public Foto(Stream imgScattata)
        {
            //al primo avvio
            this.InitializeComponent();

            imgstream = imgScattata;

            // The canvas is a square as wide as the screen, matching the square photo drawn in the
            // paint handler.
            this.canvasView.WidthRequest = MainPage.ScreenWidth;
            this.canvasView.HeightRequest = MainPage.ScreenWidth;

            this.InizializzaSchermo();
            this.InizializzaEventi();

        }

        public Foto()
        {
            //al primo avvio
            this.InitializeComponent();

            this.canvasView.WidthRequest = MainPage.ScreenWidth;
            this.canvasView.HeightRequest = MainPage.ScreenWidth;

            this.InizializzaSchermo();
            this.InizializzaEventi();

        }

        /// <summary>
        /// Invokes the source's stream delegate with the token and returns its result, or returns
        /// null when the source has no delegate.
        /// </summary>
        private static async Task<Stream> GetStreamFromImageSourceAsync(StreamImageSource imageSource, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (imageSource.Stream != null)
            {
                return await imageSource.Stream(cancellationToken);
            }

            return null;
        }

        public void InizializzaSchermo()
        {

            double screenWidth = MainPage.ScreenWidth;
            double screenHeight = MainPage.ScreenHeight;

            // With a 400-unit-wide screen the gutter is 20, the logo is about 167 wide, the header
            // is 80 high, and the logo margins are 20 above and 2 below.
            double gutter = screenWidth / 20;

            Header_logo.WidthRequest = screenWidth / 2.4f;
            Header.HeightRequest = screenWidth / 5;

            Header_logo.Margin = new Thickness(0, gutter, 0, gutter / 10);
        }

        public void InizializzaEventi()
        {
            TapGestureRecognizer tapGestureRecognizerButtShare = new TapGestureRecognizer();
            tapGestureRecognizerButtShare.Tapped += (s, e) =>
            {
                CondividiFoto();
            };
            ButtShare.GestureRecognizers.Add(tapGestureRecognizerButtShare);
        }

        void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {

            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;
            info_img = e.Info;
            SKBitmap bitmap;


            // Decoding happens on every paint; when it returns null, the bitmap cached by an
            // earlier paint is drawn instead.
            using (SKManagedStream skStream = new SKManagedStream(Foto.imgstream))
            {
                bitmap = SKBitmap.Decode(skStream);
            }
            if (bitmap != null)
            {
                immagine_foto = bitmap;
            }
            else
            {
                bitmap = immagine_foto;
            }

            // Photo side in pixels is screen width times density. For example, 400 × 2.5 = 1000,
            // so the photo is stretched to a 1000×1000 square at the top-left whatever its own
            // aspect ratio.
            int size_temp = (int)((MainPage.ScreenWidth) * MainPage.ScreenDensity);
            SKImageInfo newinfo_img = new SKImageInfo(size_temp, size_temp);
            SKBitmap resizedBitmap_immagine_foto = bitmap.Resize(newinfo_img, SKFilterQuality.High);
            canvas.DrawBitmap(resizedBitmap_immagine_foto, 0, 0);
            resizedBitmap_immagine_foto.Dispose();


            var assembly = GetType().GetTypeInfo().Assembly;
            string resource = "RadMeter.img.scattafoto_giallo.png";
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                bitmap = SKBitmap.Decode(stream);
            }

            // The overlay is stretched to the whole surface and drawn after the photo so it sits
            // on top. Only the overlay and the resized copies are freed; the photo stays cached.
            resizedBitmap_immagine_foto = bitmap.Resize(info_img, SKFilterQuality.High);
            bitmap.Dispose();
            canvas.DrawBitmap(resizedBitmap_immagine_foto, 0, 0);
            resizedBitmap_immagine_foto.Dispose();

            // Text is drawn last so it lies above both the photo and the overlay; the reading is
            // shown with three decimals in the current culture.
            DisegnaTesto(canvas, MainPage.NomeCitta, 0);
            DisegnaTesto(canvas, String.Format("{0:0.000}", DatiSensori.ms_medio), 1);
            DisegnaTesto(canvas, "µSv/h", 2);

            DateTime current_data = DateTime.Now;
            DisegnaTesto(canvas, current_data.ToString("f", CultureInfo.CurrentCulture), 3);

            //salvo l'immagine come PNG
            // The stream reads the data, so it is freed first, then the data of the last paint.
            img_conDati?.Dispose();
            pngImage?.Dispose();
            using (SKImage snapshot = surface.Snapshot())
            {
                pngImage = snapshot.Encode();
            }
            img_conDati = pngImage.AsStream();

        }

        /// <summary>
        /// Copies the stream from its current position to the end in 16 KB chunks and returns the
        /// bytes; an exhausted stream gives an empty array. The input is not disposed here.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];

            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Draws one text item; tipo picks position and size from the screen width in pixels. With
        /// a 1000 px width, 0 goes at (28.6, 980), 1 at (28.6, 900) sized 166.7, 2 at (333.3, 900)
        /// sized 50, and 3 at (28.6, 675.7) sized 35.7. Any other value draws at (0, 0) with the
        /// paint's default size.
        /// </summary>
        private void DisegnaTesto(SKCanvas canvas, String Testo, int tipo)
        {

            int size_carattere_testo_custom = setTextSizeForWidth(Testo);

            using (SKPaint textPaint = new SKPaint { IsAntialias = true, Color = new SKColor(1, 1, 3) })
            {

                float x_testo = 0;
                float y_testo = 0;

                var screenWidth = (float)(MainPage.ScreenWidth) * (float)MainPage.ScreenDensity;

                if (tipo == 0)
                {
                    x_testo = screenWidth / 35;
                    y_testo = screenWidth * 0.98f;
                    textPaint.TextSize = setTextSizeForWidth(Testo);
                }
                if (tipo == 1)
                {
                    x_testo = screenWidth / 35;
                    y_testo = screenWidth * 0.9f;
                    textPaint.TextSize = screenWidth / 6;
                }
                if (tipo == 2)
                {
                    x_testo = screenWidth / 3;
                    y_testo = screenWidth * 0.9f;
                    textPaint.TextSize = screenWidth / 20;
                }
                if (tipo == 3)
                {
                    x_testo = screenWidth / 35;
                    y_testo = screenWidth / 1.48f;
                    textPaint.TextSize = screenWidth / 28;
                }

                // The custom font is loaded from the embedded resource on every call and disposed
                // once the text is drawn.
                var assembly_carattere = GetType().GetTypeInfo().Assembly;
                string resource_carattere = "RadMeter.img.Imperfecta-Regular.ttf";

                SKTypeface skFont;
                using (var stream = assembly_carattere.GetManifestResourceStream(resource_carattere))
                {
                    skFont = SKTypeface.FromStream(stream);
                }

                // Only the unit label (tipo 2) keeps the default typeface.
                if (tipo != 2)
                {
                    textPaint.Typeface = skFont;

                }

                canvas.DrawText(Testo, x_testo, y_testo, textPaint);
                skFont?.Dispose();
            }

        }

        /// <summary>
        /// Text shorter than 18 characters is padded with dashes only to measure it, so up to 18
        /// characters share one size: 1000 px gives 1000 / 12 = 83. Each extra character adds 0.1
        /// to the divisor, so 28 characters give 1000 / 13 ≈ 76. Null text throws inside the try
        /// and yields the fallback of 30.
        /// </summary>
        private static int setTextSizeForWidth(String text)
        {
            int textSize = 30;

            try
            {
                if (text.Length < 18)
                {
                    int i = 18 - text.Length;
                    for (int j = 0; j < i; j++)
                    {
                        text += "-";
                    }
                }

                var length = text.Length;
                float maxWidth = (float)(MainPage.ScreenWidth) * (float)MainPage.ScreenDensity;

                //analizzo se c'è troppo testo richiamo la ridduzione del font
                if (length <= 18)
                {
                    // The cast applies before the division, so this is integer division.
                    textSize = (int)maxWidth / 12;
                }
                else
                {
                    double temp_text = (length - 18) * 0.1f;
                    temp_text = temp_text + 12;
                    textSize = (int)(maxWidth / temp_text);
                }

            }
            catch (Exception)
            {
                textSize = 30;
            }

            return textSize;
        }

        /// <summary>
        /// On the main thread, opens a fresh stream over the PNG from the last paint and passes its
        /// full bytes to the share service.
        /// </summary>
        private void CondividiFoto()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                img_conDati = pngImage.AsStream();
                DependencyService.Get<IShare>().Share(ReadFully(img_conDati));
            });
        }
    }
}
