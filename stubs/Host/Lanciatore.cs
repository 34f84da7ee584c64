// The host (the phone) for RadMeter.Droid: it starts the MainLauncher activity, creates the
// renderers that are exported for the views shown, paints the canvases, prints the screen as text
// after each change and takes typed touches. The tests drive the app through the same calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.App;
using Plugin.SimpleAudioPlayer;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;

namespace Telefono
{
    public class Lanciatore
    {
        static readonly TimeSpan Assestamento = TimeSpan.FromMilliseconds(400);

        readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderer = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        Activity attivita;
        Page paginaMostrata;

        public string Avvia()
        {
            Piattaforma.Ciclo.Send(_ => Lancia(), null);
            Thread.Sleep(Assestamento);
            return Schermata();
        }

        void Lancia()
        {
            Type tipo = Assembly.Load("RadMeterDroid").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            attivita = (Activity)Activator.CreateInstance(tipo);
            attivita.PerformCreate(null);
        }

        /// <summary>
        /// Runs one typed touch and returns the screen after it.
        /// </summary>
        public string Esegui(string comando)
        {
            string[] parti = comando.Trim().Split(' ', 2);
            string argomento = parti.Length > 1 ? parti[1] : "";
            string errore = null;
            try
            {
                if (parti[0] == "wait")
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(argomento, CultureInfo.InvariantCulture)));
                else
                    Piattaforma.Ciclo.Send(_ => errore = Tocca(parti[0], argomento), null);
            }
            catch (Exception e)
            {
                errore = e.Message;
            }
            Thread.Sleep(Assestamento);
            return (errore == null ? "" : "! " + errore + "\n") + Schermata();
        }

        string Tocca(string verbo, string argomento)
        {
            string[] nomeTesto = argomento.Split(' ', 2);
            switch (verbo)
            {
                case "tap":
                    object bersaglio = Trova(argomento);
                    if (bersaglio is Pin pin)
                    {
                        pin.SendMarkerClick();
                        return null;
                    }
                    for (var elemento = bersaglio as Element; elemento != null; elemento = elemento.Parent)
                    {
                        var tocchi = (elemento as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                        if (tocchi?.Count > 0)
                        {
                            tocchi.ForEach(t => t.SendTapped((View)elemento));
                            return null;
                        }
                    }
                    return "nothing to tap: " + argomento;
                case "type":
                    if (!(Trova(nomeTesto[0]) is Entry entry))
                        return "no entry " + nomeTesto[0];
                    // The whole text is set in one step, so the entry sees a single change to Text
                    // and no Completed event, whereas a phone's keyboard changes Text one key at a
                    // time and raises Completed on the return key.
                    entry.Text = nomeTesto.Length > 1 ? nomeTesto[1] : "";
                    return null;
                case "pick":
                    if (!(Trova(nomeTesto[0]) is Picker picker))
                        return "no picker " + nomeTesto[0];
                    picker.SelectedIndex = int.Parse(nomeTesto[1]);
                    return null;
                case "swipe":
                    var carosello = Pagine().OfType<CarouselPage>().FirstOrDefault();
                    int indice = carosello?.Children.IndexOf(carosello.CurrentPage) ?? -1;
                    if (carosello == null || indice + 1 >= carosello.Children.Count)
                        return "nothing to swipe";
                    // Only a swipe to the next page is possible here, while a carousel on a phone
                    // can also be swiped back to the previous page.
                    carosello.CurrentPage = carosello.Children[indice + 1];
                    return null;
                case "scroll":
                    if (!(Trova(argomento) is ScrollView scroll))
                        return "no scroll view " + argomento;
                    ((IScrollViewController)scroll).SetScrolledPosition(0, Math.Max(0, scroll.ContentSize.Height - scroll.Height));
                    return null;
                case "back":
                    attivita.OnBackPressed();
                    return null;
                case "answer":
                    if (Piattaforma.Avvisi.Count == 0)
                        return "no alert";
                    AlertArguments avviso = Piattaforma.Avvisi[0];
                    Piattaforma.Avvisi.RemoveAt(0);
                    avviso.SetResult(argomento == "yes");
                    return null;
                case "home":
                    attivita.PerformPause();
                    return null;
                case "open":
                    if (attivita.IsFinishing)
                        Lancia();
                    else
                        attivita.PerformResume();
                    return null;
                default:
                    return "unknown command: " + verbo;
            }
        }

        /// <summary>
        /// The pages from the application's down to the one shown: the top modal page, else the
        /// main page, then each container's current page.
        /// </summary>
        IEnumerable<Page> Pagine()
        {
            Page pagina = Xamarin.Forms.Application.Current?.MainPage;
            if (pagina == null)
                yield break;
            pagina = pagina.Navigation.ModalStack.LastOrDefault() ?? pagina;
            while (pagina != null)
            {
                yield return pagina;
                pagina = (pagina as IPageContainer<Page>)?.CurrentPage;
            }
        }

        static IEnumerable<Element> Visibili(Element elemento)
        {
            if (elemento is VisualElement visuale && !visuale.IsVisible)
                yield break;
            yield return elemento;
            foreach (Element figlio in ((IElementController)elemento).LogicalChildren)
                foreach (Element discendente in Visibili(figlio))
                    yield return discendente;
        }

        /// <summary>
        /// x:Name of the elements, from the fields of the pages that hold them.
        /// </summary>
        Dictionary<object, string> Nomi()
        {
            var nomi = new Dictionary<object, string>();
            foreach (Page pagina in Pagine())
                for (Type tipo = pagina.GetType(); tipo != typeof(Page); tipo = tipo.BaseType)
                    foreach (FieldInfo campo in tipo.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (campo.GetValue(pagina) is Element elemento && !nomi.ContainsKey(elemento))
                            nomi[elemento] = campo.Name;
            return nomi;
        }

        /// <summary>
        /// A shown element by x:Name, else a label by its text, else a map pin by its label.
        /// </summary>
        object Trova(string bersaglio)
        {
            Page pagina = Pagine().Last();
            Dictionary<object, string> nomi = Nomi();
            List<Element> visibili = Visibili(pagina).ToList();
            return visibili.FirstOrDefault(e => nomi.TryGetValue(e, out string nome) && nome == bersaglio)
                ?? visibili.OfType<Label>().FirstOrDefault(l => l.Text?.Trim() == bersaglio)
                ?? (object)visibili.OfType<Map>().SelectMany(m => m.Pins).FirstOrDefault(p => p.Label == bersaglio);
        }

        public string Schermata()
        {
            var testo = new StringBuilder();
            Piattaforma.Ciclo.Send(_ => Descrivi(testo), null);
            foreach (string evento in Schermo.Prendi())
                testo.Append("* ").AppendLine(evento);
            return testo.AppendLine("--").ToString();
        }

        void Descrivi(StringBuilder testo)
        {
            Page pagina = Pagine().LastOrDefault();
            if (pagina == null)
                return;
            List<Element> visibili = Visibili(pagina).ToList();
            // As the renderers would: what a page put off until then (its alerts) runs, and the
            // screen is laid out.
            foreach (VisualElement mostrato in Pagine().Concat(visibili).OfType<VisualElement>())
                ((IVisualElementController)mostrato).IsPlatformEnabled = true;
            Pagine().First().Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            if (pagina != paginaMostrata)
            {
                paginaMostrata?.SendDisappearing();
                paginaMostrata = pagina;
                pagina.SendAppearing();
                visibili.OfType<SKCanvasView>().ToList().ForEach(c => c.InvalidateSurface());
            }
            foreach (Element elemento in visibili)
                if (!renderer.TryGetValue(elemento, out _) && Registrar.Registered.GetHandlerType(elemento.GetType()) is Type tipo)
                {
                    var nuovo = (IVisualElementRenderer)Activator.CreateInstance(tipo, Forms.Context);
                    renderer.Add(elemento, nuovo);
                    nuovo.SetElement((VisualElement)elemento);
                }

            testo.AppendLine("== " + string.Join(" > ", Pagine().Where(p => !(p is NavigationPage)).Select(p => p.GetType().Name)) + " ==");
            Dictionary<object, string> nomi = Nomi();
            foreach (Element elemento in visibili)
            {
                nomi.TryGetValue(elemento, out string nome);
                string riga = Riga(elemento);
                if (riga != null && (nome != null || riga != ""))
                    testo.AppendLine(elemento.GetType().Name + (nome == null ? "" : " " + nome) + ": " + riga);
            }

            SimpleAudioPlayer audio = CrossSimpleAudioPlayer.Current;
            if (audio.Titolo != null)
                testo.AppendLine("Sound: " + audio.Titolo + (audio.Loop ? " loop " : " once ") + (audio.IsPlaying ? "playing" : "stopped"));
            foreach (AlertArguments avviso in Piattaforma.Avvisi)
                testo.AppendLine("Alert: " + avviso.Title + " | " + avviso.Message + " [" + avviso.Accept + "/" + avviso.Cancel + "]");
        }

        static string Riga(Element elemento)
        {
            switch (elemento)
            {
                case Label label:
                    return label.Text?.Replace("\n", " ") ?? "";
                case Image immagine:
                    string sorgente = (immagine.Source as FileImageSource)?.File ?? immagine.Source?.ToString() ?? "";
                    return immagine.Rotation == 0 ? sorgente : sorgente + " rotation " + immagine.Rotation.ToString("0.0", CultureInfo.InvariantCulture);
                case Entry entry:
                    return "\"" + entry.Text + "\" (" + entry.Placeholder + ")";
                case Picker picker:
                    return picker.SelectedItem?.ToString() ?? "";
                case ActivityIndicator attesa:
                    return attesa.IsRunning ? "running" : null;
                case SKCanvasView canvas:
                    return canvas.Immagine == null ? "not painted" : "painted " + canvas.Immagine.Width + "x" + canvas.Immagine.Height;
                case Map mappa:
                    MapSpan regione = mappa.VisibleRegion;
                    return mappa.MapType + (regione == null ? "" : string.Format(CultureInfo.InvariantCulture, ", region {0:0.000},{1:0.000} radius {2:0} km",
                        regione.Center.Latitude, regione.Center.Longitude, regione.Radius.Kilometers)) + ", " + mappa.Pins.Count + " pins: " + string.Join("; ", mappa.Pins.Select(p => p.Label));
                default:
                    return null;
            }
        }
    }
}
