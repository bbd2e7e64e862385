namespace RENVINIX.Atlas.Api.Initialisation
{
    /// <summary>
    /// Priority decides the order in which initialisers run, and InitialisationText is shown while
    /// this one runs.
    /// </summary>
    public interface IInitialise
    {
        Priority InitialisationPriority { get; }

        string InitialisationText { get; }

        InitialisationResult Initialise();
    }

    /// <summary>
    ///     Plugins that need to do something to signal the start of startup,
    ///     e.g. Show a splash screen.
    /// </summary>
    public interface IStartupProgressInitialiser : IInitialise
    {
        void OnStartupBegin();
        void OnStartupComplete();
    }
}
