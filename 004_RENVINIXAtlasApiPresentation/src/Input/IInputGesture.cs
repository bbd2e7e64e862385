namespace RENVINIX.Atlas.Api.Presentation.Input
{
    /// <summary>
    /// An input that can trigger a command; key gestures are the kind the input command service matches.
    /// </summary>
    public interface IInputGesture
    {
    }
}
