/*
 * Starts a controller through a single Start call with no parameters.
 */
namespace RENVINIX.Atlas.Platform.Interfaces;

internal interface IController
{
    void Start();
}
