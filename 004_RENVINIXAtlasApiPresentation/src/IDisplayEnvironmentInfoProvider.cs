/*
 * Reports the bounds of the virtual screen and the size of the primary screen as doubles.
 */
namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDisplayEnvironmentInfoProvider
    {
        double VirtualScreenHeight { get; }

        double VirtualScreenLeft { get; }

        double VirtualScreenTop { get; }

        double VirtualScreenWidth { get; }

        double PrimaryScreenWidth { get; }

        double PrimaryScreenHeight { get; }
    }
}
