/*
 * Holds AdMob app, banner and interstitial unit ID strings for Android and iOS, plus an Android
 * test banner ID, as public static fields that any code can read or reassign.
 */
namespace RadMeter
{
    public class AdMobConfigure
    {
        public AdMobConfigure()
        {
        }

        public static string ID_App_Android = "ADMOB_ANDROID_APP_ID";
        public static string ID_Banner_Android = "ADMOB_ANDROID_BANNER_ID";
        public static string ID_Interstitial_Android = "ADMOB_ANDROID_INTERSTITIAL_ID";
        public static string ID_Banner_Android_test = "ADMOB_ANDROID_TEST_BANNER_ID";

        public static string ID_App_Ios = "ADMOB_IOS_APP_ID";
        public static string ID_Banner_Ios = "ADMOB_IOS_BANNER_ID"; //per iOS - in produzione
        public static string ID_Interstitial_Ios = "ADMOB_IOS_INTERSTITIAL_ID"; //per iOS - in produzione
    }
}
