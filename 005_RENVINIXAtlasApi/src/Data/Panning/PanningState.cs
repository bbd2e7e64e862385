/*
 * Lists panning modes: Disabled is 0 and so the default, the first five run 0 to 4, and the rest
 * are set explicitly from 5 to 10.
 */
namespace RENVINIX.Atlas.Api.Data.Panning
{
    public enum PanningState
    {
        Disabled,
        Paused,
        Seeking,
        Panning,
        AutoPan,
        // Names other versions use.
        Left = 5,
        Live = 6,
        Playing = 7,
        Reset = 8,
        Right = 9,
        Seek = 10
    }
}
