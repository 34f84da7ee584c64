namespace RadMeter
{
    /// <summary>
    /// Opens the app's page in the system settings. Called through DependencyService.
    /// </summary>
    public interface IAppSettingsHelper
    {
        void OpenAppSettings();
    }
}
