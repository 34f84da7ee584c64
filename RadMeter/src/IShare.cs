namespace RadMeter
{
    /// <summary>
    /// Shares an image; Share_Droid on Android. Called through DependencyService.
    /// </summary>
    public interface IShare
    {
        void Share(byte[] imageData);
    }
}
