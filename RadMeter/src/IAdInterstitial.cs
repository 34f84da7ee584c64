namespace RadMeter
{
    /// <summary>
    /// Shows an interstitial ad. Called through DependencyService.
    /// </summary>
    public interface IAdInterstitial
    {
        void ShowAd();
    }
}
