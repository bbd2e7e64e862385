using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Represents the model of a display container.
    /// </summary>
    /// <seealso cref="ParameterContainer" />
    [System.Serializable]
    public abstract class DisplayContainer : ParameterContainer
    {
        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DisplayContainer" /> class.
        /// </summary>
        protected DisplayContainer() => Displays = new List<Display>();

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        ///     Gets or sets the displays.
        /// </summary>
        /// <value>The displays.</value>
        [XmlArray("Displays"), XmlArrayItem(typeof(Display))]
        public List<Display> Displays { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is keyboard focus within.
        /// </summary>
        public bool IsKeyboardFocusWithin { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is open.
        /// </summary>
        public bool IsOpen { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected { get; set; }

        #endregion Public Properties

        /// <inheritdoc />
        public override void OnDeserialization(object sender)
        {
            // Base runs first, so the property bag and its lock exist before the derived repairs.
            base.OnDeserialization(sender);

            // A serializer may write an explicit null or skip the constructor. Cloning code
            // iterates Displays without a null check, so an empty list must always be present.
            if (Displays == null)
            {
                Displays = new List<Display>();
            }
        }
    }
}
