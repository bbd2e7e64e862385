using RENVINIX.Atlas.Api.Core;
using NLog;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Parameter Model.
    /// </summary>
    [System.Serializable]
    public class ParameterModel : EntityBase
    {
        #region Private Members

        private string identifier;

        private string mappedIdentifier;

        #endregion Private Members

        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ParameterModel" /> class.
        /// </summary>
        public ParameterModel()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ParameterModel" /> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="applicationName">Name of the application.</param>
        public ParameterModel(string identifier, string name, string applicationName)
        {
            // C# assigns right to left, so MappedIdentifier is stored before Identifier and the
            // setter below leaves it alone.
            Identifier = MappedIdentifier = identifier;
            Name = name;
            ApplicationName = applicationName;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        ///     Gets or sets the name of the application.
        /// </summary>
        /// <value>The name of the application.</value>
        public string ApplicationName { get; set; }

        /// <summary>
        ///     Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public AtlasColor Color { get; set; }

        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Identifier
        {
            get => identifier;

            set
            {
                identifier = value;

                // The MappedIdentifier getter already falls back to Identifier, so an unset
                // mapping keeps following Identifier. An explicitly stored non-empty mapping is
                // never overwritten here.
                if (string.IsNullOrEmpty(MappedIdentifier))
                {
                    MappedIdentifier = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is part of the RENVINIX.Atlas.Api.Model.CompositeSessionContainerModel.SetNumber compare 
        /// </summary>
        [XmlIgnore]
        public bool IsCompareSetParameter { get; set; }

        /// <summary>
        ///     Will return the identifier specified in the xml config file, which might be different to the standard identifier
        /// </summary>
        /// <value>The mapped identifier.</value>
        public string MappedIdentifier
        {
            // Falls back to Identifier, then to an empty string; never null.
            get => mappedIdentifier ?? Identifier ?? string.Empty;

            set => mappedIdentifier = value;
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public string UniqueIdentifier => string.IsNullOrEmpty(Identifier) ? null : Identifier;

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        ///     Clones this instance.
        /// </summary>
        /// <returns></returns>
        public ParameterModel Clone()
        {
            // Color is rebuilt from the bag entry named "Color", defaulting to AtlasColor.Default,
            // not from this instance's Color property. Guid is not copied, so the clone gets a new
            // one; Identity is copied unchanged.
            var parameterModel = new ParameterModel
            {
                Color = new AtlasColor(this.GetValue(nameof(Color), AtlasColor.Default.ToString())),
                Identifier = Identifier,
                MappedIdentifier = MappedIdentifier,
                ApplicationName = ApplicationName,
                ParentIdentity = ParentIdentity,
                SerializedLayout = SerializedLayout,
                Name = Name,
                Title = Title,
                Identity = Identity,
                IsCompareSetParameter = IsCompareSetParameter
            };

            foreach (var property in Properties)
            {
                // CurrentValue is overwritten by CurrentValueByType, so the typed value wins.
                // IsEdited is assigned after both, so it keeps the source flag. The values
                // themselves are shared references.
                parameterModel.AddProperty(new ModelProperty
                {
                    CurrentValue = property.CurrentValue,
                    CurrentValueByType = property.CurrentValueByType,
                    IsApplied = property.IsApplied,
                    IsEdited = property.IsEdited,
                    OriginalValueByType = property.OriginalValueByType,
                    PropertyName = property.PropertyName
                });
            }

            return parameterModel;
        }

        /// <inheritdoc />
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // Nothing can be derived without an Identifier.
            if (string.IsNullOrEmpty(Identifier))
            {
                return;
            }

            // Fills Name and ApplicationName from the identifier when no application is saved.
            // "speed:app1" gives Name "speed" and ApplicationName "app1". An identifier without a
            // colon, or with more than one, becomes the Name with an empty ApplicationName.
            if (string.IsNullOrEmpty(ApplicationName))
            {
                var splitArray = Identifier.Split(':');

                if (splitArray.Length == 2)
                {
                    Name = splitArray[0];
                    ApplicationName = splitArray[1];
                    return;
                }

                Name = Identifier;
                ApplicationName = string.Empty;
            }
        }

        #endregion Public Methods
    }
}
