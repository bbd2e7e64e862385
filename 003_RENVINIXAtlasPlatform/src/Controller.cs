using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// The platform's start point once the container is built: it runs the system initialiser.
    /// </summary>
    internal sealed class Controller : IController
    {
        private readonly ISystemInitialiser systemInitialiser;

        public Controller(ISystemInitialiser systemInitialiser)
        {
            this.systemInitialiser = systemInitialiser;
        }

        public void Start()
        {
            systemInitialiser.Start();
        }
    }
}
