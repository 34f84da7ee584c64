// Stand-in for SkiaSharp.Views.Forms (not served here): the canvas view. The host paints it as a
// renderer would, on a real SkiaSharp surface of the view's size in pixels.
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// The last frame painted, as the screen shows it.
        /// </summary>
        public SKImage Immagine { get; private set; }

        /// <summary>
        /// Paints at once: the size in points times the display density gives the pixels.
        /// </summary>
        public void InvalidateSurface()
        {
            double densita = DeviceDisplay.MainDisplayInfo.Density;
            var info = new SKImageInfo((int)(Misura(WidthRequest, Width) * densita), (int)(Misura(HeightRequest, Height) * densita));
            if (info.Width <= 0 || info.Height <= 0)
                return;
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                Immagine = surface.Snapshot();
            }
        }

        static double Misura(double richiesta, double attuale) => richiesta > 0 ? richiesta : attuale;
    }
}
