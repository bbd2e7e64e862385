using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Recorders
{
    /// <summary>
    /// Provides the settings applied by the recorders.
    /// </summary>
    internal sealed class RecorderSettingsProvider : IRecorderSettingsProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecorderSettingsProvider"/> class.
        /// </summary>
        /// <param name="setNumberProvider">The set number provider.</param>
        public RecorderSettingsProvider(ISetNumberProvider setNumberProvider)
        {
            // Settable afterwards, so recorders read whichever provider is current when they apply
            // the set number.
            RecorderNumberProvider = setNumberProvider;
        }

        /// <summary>
        /// Provides the set number to be applied for the recorded sessions.
        /// </summary>
        /// <value>The recorder number provider.</value>
        public ISetNumberProvider RecorderNumberProvider { get; set; }
    }
}
