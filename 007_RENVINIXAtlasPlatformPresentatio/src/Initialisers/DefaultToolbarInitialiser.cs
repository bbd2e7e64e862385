/*
 * Meets the default toolbar initialiser contract at High priority, with its own progress text.
 * Initialise registers nothing and always returns Success.
 */
using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    internal sealed class DefaultToolbarInitialiser : IDefaultToolbarInitialiser
    {
        #region Fields

        private readonly Guid defaultToolbarSource;

        #endregion

        #region Constructor

        public DefaultToolbarInitialiser()
        {
            // Each instance gets its own Guid, set once here and held for its lifetime.
            defaultToolbarSource = Guid.NewGuid();
        }

        #endregion

        #region IInitialise

        public Priority InitialisationPriority
        {
            get { return Priority.High; }
        }

        public string InitialisationText
        {
            get { return PresentationResources.InitialisationTextDefaultToolbarInitialiser; }
        }

        public InitialisationResult Initialise()
        {
            return InitialisationResult.Success;
        }

        #endregion
    }
}
