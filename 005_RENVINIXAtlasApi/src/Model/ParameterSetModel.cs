using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Model for ParameterSet.
    /// </summary>
    [System.Serializable]
    public class ParameterSetModel : ParameterContainer
    {
        #region Public Properties

        /// <summary>
        ///     Gets or sets the name of the application.
        /// </summary>
        /// <value>The name of the application.</value>
        public string ApplicationName { get; set; }

        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Identifier { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        #endregion Public Properties

        /// <summary>
        ///     Clones this instance.
        /// </summary>
        /// <returns></returns>
        public ParameterSetModel Clone()
        {
            // Guid and the property bag are not copied, so the clone gets a new Guid. Each
            // parameter is copied through ParameterModel.Clone.
            var model = new ParameterSetModel
            {
                ApplicationName = ApplicationName,
                Identifier = Identifier,
                Name = Name,
                Identity = Identity,
                ParentIdentity = ParentIdentity,
                SerializedLayout = SerializedLayout,
                Title = Title
            };

            foreach (var parameter in Parameters)
            {
                var clone = parameter.Clone();
                model.Parameters.Add(clone);
            }

            return model;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is ParameterSetModel compare))
            {
                return false;
            }

            // Equality uses only ApplicationName, Identifier and Name, compared ordinally and
            // case-sensitively. Guid, Identity and the parameters are ignored, so Contains and
            // Remove on lists match by these three fields.
            return Equals(compare);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ApplicationName != null ? ApplicationName.GetHashCode() : 0;
                // Combines the same three fields with the usual 397 multiplier; a null field
                // contributes 0. String hashes vary between .NET processes, so the result must not
                // be persisted. Changing these fields while the set sits in a hash-based
                // collection changes its hash code.
                hashCode = (hashCode * 397) ^ (Identifier != null ? Identifier.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            if (Parameters == null)
            {
                Parameters = new List<ParameterModel>();
            }
        }

        #region Protected Methods

        /// <summary>
        /// Returns true if the <paramref name="other"/> parameter matches this instance of <see cref="ParameterSetModel"/>
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns><c>true</c> for equality; <c>false</c> otherwise.</returns>
        protected bool Equals(ParameterSetModel other)
        {
            return string.Equals(ApplicationName, other.ApplicationName)
                && string.Equals(Identifier, other.Identifier)
                && string.Equals(Name, other.Name);
        }

        #endregion Protected Methods
    }
}
