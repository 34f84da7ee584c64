/*
 * Gives Xamarin.Forms' DependencyService the Android IAdInterstitial. Each ShowAd call builds a
 * new interstitial for the configured unit and gives it a listener that holds that same ad. It
 * then requests the ad, so the ad appears from OnAdLoaded when loading finishes rather than during
 * the call.
 */
using Android.Gms.Ads;
using RadMeter.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AdInterstitial_Droid))]
namespace RadMeter.Droid
{
    public class AdInterstitial_Droid : IAdInterstitial
    {
        public void ShowAd()
        {
            InterstitialAd interstiziale = new InterstitialAd(Android.App.Application.Context);
            interstiziale.AdUnitId = AdMobConfigure.ID_Interstitial_Android;
            interstiziale.AdListener = new MostraQuandoCaricato(interstiziale);
            interstiziale.LoadAd(new AdRequest.Builder().Build());
        }

        /// <summary>
        /// The interstitial is shown as soon as it has loaded.
        /// </summary>
        class MostraQuandoCaricato : AdListener
        {
            readonly InterstitialAd interstiziale;

            public MostraQuandoCaricato(InterstitialAd interstiziale)
            {
                this.interstiziale = interstiziale;
            }

            public override void OnAdLoaded()
            {
                interstiziale.Show();
            }
        }
    }
}
