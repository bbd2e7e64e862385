using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Platform.Recorders
{
    /// <summary>
    /// A Recorder Registration tuple holding the information about recorders supported
    /// </summary>
    /// <seealso cref="IRecorderRegistration" />
    internal sealed class RecorderRegistration : IRecorderRegistration
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RecorderRegistration" /> class.
        /// </summary>
        /// <param name="recorderName">Name of the recorder.</param>
        /// <param name="recorderType">Type of the recorder.</param>
        /// <param name="id">The identifier.</param>
        public RecorderRegistration(string recorderName, System.Type recorderType, System.Guid id)
        {
            // Values are stored as given and never change after construction; nothing here checks
            // for null or an empty Guid.
            RecorderName = recorderName;
            RecorderType = recorderType;
            Id = id;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Name of the recorder.
        /// </summary>
        /// <value>Name of the recorder.</value>
        public string RecorderName
        {
            // Read-only auto-property, assigned only in the constructor.
            get;
        }

        /// <summary>
        /// The Type of the recorder.
        /// </summary>
        /// <value>Type of the recorder.</value>
        public System.Type RecorderType
        {
            get;
        }

        /// <summary>
        /// The Id of the recorder.
        /// </summary>
        /// <value>The recorder identifier.</value>
        public System.Guid Id
        {
            get;
        }
        #endregion Properties
    }
}
