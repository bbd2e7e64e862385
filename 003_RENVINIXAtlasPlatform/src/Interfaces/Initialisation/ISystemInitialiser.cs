/*
 * Offers a single parameterless Start entry point for system start-up.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Initialisation
{
    interface ISystemInitialiser
    {
        void Start();
    }
}
