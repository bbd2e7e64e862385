namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Version strings of the running program.
    /// </summary>
    public interface IAssemblyInfoProvider
    {
        string GetExecutingAssemblyFileVersion();

        string GetExecutingAssemblyVersion();

        string GetVersion();
    }
}
