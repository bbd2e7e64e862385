using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Initialisation;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    ///     Class for initialising presentation layer.
    /// </summary>
    internal sealed class PresentationInitialiser : InitialiserBase, IInitialise
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="initialisationStatusCoordinator">Initialisation status coordinator</param>
        /// <param name="viewRegistrationInitialisers">Registration initialiser's</param>
        public PresentationInitialiser(ILogger logger, IInitialisationStatusCoordinator initialisationStatusCoordinator,
            IEnumerable<IViewRegistrationInitialiser> viewRegistrationInitialisers) : base(logger, initialisationStatusCoordinator)
        {
            // Each initialiser is run once, in the order the sequence yields them, when Initialise
            // is called.
            this.viewRegistrationInitialisers = viewRegistrationInitialisers;
        }

        /// <summary>
        ///     The priority of this initialisation.
        /// </summary>
        public Priority InitialisationPriority => Priority.Normal;


        /// <summary>
        ///     Text associated with initialsing the plugins.
        /// </summary>
        public string InitialisationText => PresentationResources.ViewRegistrationInitialiserText;

        /// <summary>
        ///     Initialises the plugins.
        /// </summary>
        /// <returns>
        ///     Result of the initialisation
        /// </returns>
        public InitialisationResult Initialise()
        {
            // The initialisers' own results are ignored, so this step reports Success whenever
            // none of them throws.
            RunViewInitialisers();

            return InitialisationResult.Success;
        }

        private void RunViewInitialisers()
        {
            foreach (var initialiser in viewRegistrationInitialisers)
            {
                // The status text is raised before the initialiser runs, so the progress display
                // names the step that is in progress, including one that then throws.
                RaiseStatusChangedNotification(initialiser.InitialisationText);
                // The returned InitialisationResult is discarded. Only an exception stops the
                // loop, and it leaves later initialisers unrun.
                initialiser.Initialise();
            }
        }

        /// <summary>
        ///     View registration initialisers
        /// </summary>
        private readonly IEnumerable<IViewRegistrationInitialiser> viewRegistrationInitialisers;
    }
}
