using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    ///     Class for initialising commands into the command registry.
    /// </summary>
    internal sealed class InputServiceInitialiser : IInputServiceInitialiser
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="inputCommandService">Input command service</param>
        /// <param name="keyInputCommandInfos">Key input command info's</param>
        public InputServiceInitialiser(IInputCommandService inputCommandService, IEnumerable<IKeyInputCommandInfo> keyInputCommandInfos)
        {
            // The sequence is kept as given and only enumerated in Initialise, so a lazy sequence
            // is evaluated at that point and not here.
            this.keyInputCommandInfos = keyInputCommandInfos;
            this.inputCommandService = inputCommandService;
        }

        /// <summary>
        ///     The priority of this initialisation.
        /// </summary>
        public Priority InitialisationPriority => Priority.Medium;

        /// <summary>
        ///     Text associated with initialsing the plugins.
        /// </summary>
        public string InitialisationText => PresentationResources.InitialisationTextInputServiceInitialiser;

        /// <summary>
        ///     Initialises the plugins.
        /// </summary>
        /// <returns>
        ///     Result of the initialisation
        /// </returns>
        public InitialisationResult Initialise()
        {
            //Register key commands with command service
            foreach (var keyInfo in keyInputCommandInfos)
            {
                // Commands are registered in the order the sequence yields them. An exception from
                // one registration stops the loop, leaving the later commands unregistered and
                // Success not returned.
                inputCommandService.RegisterCommand(keyInfo);
            }

            // Success is returned even when the sequence is empty.
            return InitialisationResult.Success;
        }

        /// <summary>
        ///     Input command service.
        /// </summary>
        private readonly IInputCommandService inputCommandService;

        /// <summary>
        ///     Key input command infos.
        /// </summary>
        private readonly IEnumerable<IKeyInputCommandInfo> keyInputCommandInfos;
    }
}
