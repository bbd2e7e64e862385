using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Represents the model of a parameter container.
    /// </summary>
    /// <seealso cref="EntityBase" />
    [System.Serializable]
    public abstract class ParameterContainer : EntityBase
    {
        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ParameterContainer" /> class.
        /// </summary>
        protected ParameterContainer()
        {
            Parameters = new List<ParameterModel>();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        ///     Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        [XmlArray("Parameters"), XmlArrayItem(typeof(ParameterModel))]
        public List<ParameterModel> Parameters { get; set; }

        #endregion Public Properties

        /// <inheritdoc />
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // Restores the empty-list rule when saved data omits Parameters or a serializer
            // bypasses the constructor.
            if (Parameters == null)
            {
                Parameters = new List<ParameterModel>();
            }
        }
    }
}
