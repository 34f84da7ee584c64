namespace RadMeter
{
    /// <summary>
    /// Version and build of the installed app; Version_Android on Android. Called through DependencyService.
    /// </summary>
    public interface IAppVersion
    {
        string GetVersion();
        int GetBuild();
    }
}
