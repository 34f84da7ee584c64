// Stand-in for Xamarin.Forms' Android platform: Forms.Init, the activity that loads the App, the
// renderer base, and the platform services behind Device: one main thread (a SynchronizationContext)
// for BeginInvokeOnMainThread, StartTimer and animations. Alerts wait on the host screen for an answer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Telefono;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Piattaforma();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new Piattaforma.Display();
            DependencyService.Register<ISystemResourcesProvider, Piattaforma>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Piattaforma.Avvisi, Page.AlertSignalName);
            // Alerts are only added to Avvisi for the host to answer, where Android shows a
            // dialog; unsubscribing first keeps a second Init from adding each alert twice.
            MessagingCenter.Subscribe<Page, AlertArguments>(Piattaforma.Avvisi, Page.AlertSignalName, (pagina, avviso) => Piattaforma.Avvisi.Add(avviso));
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>
        /// The host screen shows the map itself, so there is no renderer to register.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// The device stand-ins need nothing from the activity.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool isInPausa;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.SendStart();
        }

        protected override void OnPause()
        {
            isInPausa = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            if (isInPausa)
                application?.SendResume();
            isInPausa = false;
        }

        /// <summary>
        /// The top modal page first, then the main page; what no page takes closes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            IReadOnlyList<Page> modali = application.MainPage.Navigation.ModalStack;
            if (modali.Count > 0)
            {
                if (!modali[modali.Count - 1].SendBackButtonPressed())
                    application.MainPage.Navigation.PopModalAsync();
            }
            else if (!application.MainPage.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        public void SetElement(VisualElement element)
        {
            TView vecchio = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(vecchio, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    /// <summary>
    /// The phone's main thread: work posted to it runs in order on one thread, timers included.
    /// </summary>
    public class CicloPrincipale : SynchronizationContext
    {
        readonly BlockingCollection<Action> coda = new BlockingCollection<Action>();
        readonly Thread thread;

        public CicloPrincipale()
        {
            thread = new Thread(Esegui) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        void Esegui()
        {
            SetSynchronizationContext(this);
            foreach (Action azione in coda.GetConsumingEnumerable())
            {
                try
                {
                    azione();
                }
                catch (Exception e)
                {
                    Schermo.Evento("Exception: " + e);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => coda.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            var fatto = new TaskCompletionSource<bool>();
            coda.Add(() =>
            {
                try
                {
                    d(state);
                    fatto.SetResult(true);
                }
                catch (Exception e)
                {
                    fatto.SetException(e);
                }
            });
            fatto.Task.GetAwaiter().GetResult();
        }

        public void StartTimer(TimeSpan intervallo, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                if (callback())
                    timer.Change(intervallo, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, intervallo, Timeout.InfiniteTimeSpan);
        }
    }

    public class Piattaforma : IPlatformServices, ISystemResourcesProvider
    {
        public static CicloPrincipale Ciclo { get; } = new CicloPrincipale();

        /// <summary>
        /// Alerts shown and not yet answered.
        /// </summary>
        public static List<AlertArguments> Avvisi { get; } = new List<AlertArguments>();

        public bool IsInvokeRequired => !Ciclo.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always dark, unlike Android, where the theme follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => Ciclo.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Ciclo.StartTimer(interval, callback);

        public Ticker CreateTicker() => new TickerPrincipale();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                // useOldSizes and targetElementType are ignored, and named sizes without a case,
                // such as Title or Body, fall to 14, while Android gives those their own sizes.
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws, unlike Android, which returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only logs the URI, where Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Schermo.Evento("URI opened: " + uri);

        public void QuitApplication() => Schermo.Evento("App quit");

        /// <summary>
        /// A fixed 40 by 20 whatever the view and the constraints, unlike Android, which measures
        /// the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(40, 20));

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public class Display : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width, Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Height);
            public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
            public override double ScalingFactor => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <summary>
        /// Animations advance every 16 ms on the main thread.
        /// </summary>
        class TickerPrincipale : Ticker
        {
            int generazione;

            protected override void EnableTimer()
            {
                int questa = ++generazione;
                Ciclo.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (questa == generazione)
                        SendSignals();
                    return questa == generazione;
                });
            }

            protected override void DisableTimer()
            {
                generazione++;
            }
        }
    }
}
