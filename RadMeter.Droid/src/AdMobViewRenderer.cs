/*
 * Backs each AdMobView with a native AdView banner and registers this as its Xamarin.Forms
 * renderer. The banner is built once, takes its unit from MainPage's flags, and starts loading
 * before it becomes the native control.
 */
using Android.Content;
using Android.Gms.Ads;
using RadMeter;
using RadMeter.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdMobView), typeof(AdMobViewRenderer))]
namespace RadMeter.Droid
{
    /// <summary>
    /// The banner under each page: the test unit with MainPage.isBannerTest, none with
    /// MainPage.isNotViewBanner.
    /// </summary>
    public class AdMobViewRenderer : ViewRenderer<AdMobView, AdView>
    {
        public AdMobViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);

            // No banner is made when the element is being removed, when this renderer already has
            // one, or when banners are turned off.
            if (e.NewElement == null || Control != null || MainPage.isNotViewBanner)
                return;

            AdView banner = new AdView(Context);
            banner.AdSize = AdSize.SmartBanner;
            banner.AdUnitId = MainPage.isBannerTest ? AdMobConfigure.ID_Banner_Android_test : AdMobConfigure.ID_Banner_Android;
            banner.LoadAd(new AdRequest.Builder().Build());
            SetNativeControl(banner);
        }
    }
}
