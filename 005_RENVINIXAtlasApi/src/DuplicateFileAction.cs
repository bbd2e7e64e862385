namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// What a folder copy does with a file the destination already has.
    /// </summary>
    public enum DuplicateFileAction
    {
        DoNotOverwrite,
        Overwrite
    }
}
