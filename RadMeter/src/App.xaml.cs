/*
 * Starts on the Tutorial page unless the stored setting isTutorialVisto equals "OK", otherwise on
 * MainPage (PAGE_GEIGER). OpenPage maps an integer code to a page, wraps it in a fresh
 * NavigationPage with a dark bar and white text, keeps it in the static Navigation and makes it
 * the app's MainPage. Before opening the PAGE_IMPOSTAZIONI, PAGE_CENTRALI, PAGE_LEGENDA and
 * PAGE_MAPPA pages, MainPage audio is stopped and isFermaTimer set. Sleep and resume stop or
 * restore that audio and flip MainPage.isAppAttiva.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
    public partial class App : Application
    {
        /// <summary>
        /// Root NavigationPage currently shown; null until the constructor's first OpenPage call,
        /// and replaced on every switch except PAGE_CERCA, which needs it to already hold a page.
        /// </summary>
        public static NavigationPage Navigation = null;
        /// <summary>
        /// OpenPage compares codes by value; a code that matches no branch, such as 7, leaves
        /// MainPage unchanged.
        /// </summary>
        public static int PAGE_GEIGER = 1;
        public static int PAGE_MAPPA = 2;
        public static int PAGE_CENTRALI = 3;
        public static int PAGE_LEGENDA = 4;
        public static int PAGE_IMPOSTAZIONI = 5;
        public static int PAGE_TUTORIAL = 6;
        public static int PAGE_CERCA = 10;
        /// <summary>
        /// Set to true by OpenPage alongside each StopAudio call.
        /// </summary>
        public static bool isFermaTimer = false;
        /// <summary>
        /// Assigned in the constructor before the first OpenPage call.
        /// </summary>
        public static App CurrentApp;


        public App()
        {
            InitializeComponent();

            CurrentApp = this;

            // A missing setting or any value other than "OK" shows the tutorial; the return below
            // keeps the Geiger page from replacing it.
            string AppVisto = Uty.CaricaImpostazioni("isTutorialVisto");
            if (AppVisto != "OK")
            {
                OpenPage(PAGE_TUTORIAL);

                return;
            }

            OpenPage(PAGE_GEIGER);

        }

        public void OpenPage(int PAGE_CODE)
        {
            if (PAGE_CODE == PAGE_TUTORIAL)
            {
                Navigation = new NavigationPage(new Tutorial());
                Navigation.BarBackgroundColor = Color.FromHex("#262626");
                Navigation.BarTextColor = Color.White;
            }
            else if (PAGE_CODE == PAGE_GEIGER)
            {
                // Audio is restored before the MainPage instance is built, undoing the StopAudio
                // done when another page was opened.
                RadMeter.MainPage.ReimpostaAudio();

                Navigation = new NavigationPage(new MainPage());
                Navigation.BarBackgroundColor = Color.FromHex("#262626");
                Navigation.BarTextColor = Color.White;
            }
            else if (PAGE_CODE == PAGE_IMPOSTAZIONI)
            {
                RadMeter.MainPage.StopAudio();

                isFermaTimer = true;
                Navigation = new NavigationPage(new Impostazioni());
                Navigation.BarBackgroundColor = Color.FromHex("#262626");
                Navigation.BarTextColor = Color.White;
            }
            else if (PAGE_CODE == PAGE_CENTRALI)
            {
                RadMeter.MainPage.StopAudio();

                isFermaTimer = true;
                Navigation = new NavigationPage(new ListaCentrali());
                Navigation.BarBackgroundColor = Color.FromHex("#262626");
                Navigation.BarTextColor = Color.White;
            }
            else if (PAGE_CODE == PAGE_LEGENDA)
            {
                RadMeter.MainPage.StopAudio();

                isFermaTimer = true;
                Navigation = new NavigationPage(new Legenda());
                Navigation.BarBackgroundColor = Color.FromHex("#262626");
                Navigation.BarTextColor = Color.White;
            }
            else if (PAGE_CODE == PAGE_MAPPA)
            {
                RadMeter.MainPage.StopAudio();

                isFermaTimer = true;

                Navigation = new NavigationPage(new Mappa());
                Navigation.BarBackgroundColor = Color.FromHex("#262626");
                Navigation.BarTextColor = Color.White;
            }
            else if (PAGE_CODE == PAGE_CERCA)
            {
                // Pushed modally on the existing page instead of replacing it, as CercaCitta
                // closes itself with PopModalAsync, so Navigation must already hold a page. The
                // push is not awaited.
                Navigation.Navigation.PushModalAsync(new CercaCitta());
            }
            else
            {
                // Unknown codes return here so MainPage is not reassigned.
                return;
            }

            // For PAGE_CERCA Navigation is unchanged, so this reassigns the same NavigationPage.
            MainPage = Navigation;
        }

        protected override void OnStart()
        {
        }

        /// <summary>
        /// Stops audio and marks the app inactive while it is in the background; OnResume undoes
        /// both.
        /// </summary>
        protected override void OnSleep()
        {
            RadMeter.MainPage.StopAudio();
            RadMeter.MainPage.isAppAttiva = false;
        }

        protected override void OnResume()
        {
            RadMeter.MainPage.ReimpostaAudio();
            RadMeter.MainPage.isAppAttiva = true;
        }
    }
}
