namespace RENVINIX.Atlas.Api.Presentation.Input
{
    /// <summary>
    /// A command triggered by key gestures.
    /// </summary>
    public interface IKeyInputCommandInfo : IInputCommandInfo
    {
    }
}
