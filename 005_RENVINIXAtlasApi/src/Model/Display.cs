using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Model for Dock.
    /// </summary>
    [System.Serializable]
    public class Display : DisplayContainer
    {
        #region Public Fields

        /// <summary>
        ///     The cloned identity property name
        /// </summary>
        public const string ClonedIdentityPropertyName = "ClonedIdentity";

        #endregion Public Fields

        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="Display" /> class.
        /// </summary>
        public Display() => ParameterSets = new List<ParameterSetModel>();

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        ///     Gets or sets the index of the selected composite session.
        /// </summary>
        /// <value>The index of the selected composite session.</value>
        public int CompositeSessionContainerSetNumber { get; set; }

        /// <summary>
        ///     Gets or sets the type of the display.
        /// </summary>
        /// <value>The type of the display.</value>
        public string DisplayType { get; set; }

        /// <summary>
        ///     Gets or sets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the parameter sets.
        /// </summary>
        /// <value>The parameter sets.</value>
        [XmlArray("ParameterSets"), XmlArrayItem(typeof(ParameterSetModel))]
        public List<ParameterSetModel> ParameterSets { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        ///     Clones the specified parent item.
        /// </summary>
        /// <param name="parentIdentity">The parent item.</param>
        /// <returns></returns>
        public Display Clone(string parentIdentity)
        {
            if (this == null)
            {
                return null;
            }

            // Cloning is a JSON round trip. TypeNameHandling.Auto records runtime types where they
            // differ from declared ones, so derived items come back as their own types.
            // Serializing runs OnSerializing on this source instance as well.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            var clone = JsonConvert.DeserializeObject<Display>(JsonConvert.SerializeObject(this, settings), settings);
            // Gives the copy a new Guid and Identity under parentIdentity.
            clone.Initialize(parentIdentity);
            // OnClone is called on the source with the copy as its argument.
            OnClone(clone);
            return clone;
        }

        /// <summary>
        ///     Initializes the specified parent identity.
        /// </summary>
        /// <param name="parentIdentity">The parent identity.</param>
        public override void Initialize(string parentIdentity)
        {
            base.Initialize(parentIdentity);

            // An empty DisplayType falls back to "Display". For example, DisplayType "Chart" gives
            // "Chart" followed by 32 hex digits, the Guid in "N" form with no hyphens.
            var displayType = string.IsNullOrEmpty(DisplayType) ? "Display" : DisplayType;
            Identity = displayType + System.Guid.NewGuid().ToString("N");
            ParentIdentity = parentIdentity;
        }

        /// <inheritdoc />
        /// <summary>
        ///     Called when [clone].
        /// </summary>
        /// <param name="parentItem">The parent item.</param>
        public override void OnClone(EntityBase parentItem)
        {
            // parentItem is the copy made by Clone, not a parent. Any item that is not a Display
            // throws InvalidCastException.
            var parentDisplay = (Display)parentItem;
            // The copy keeps the Identity of the display it was made from.
            parentDisplay.SetValueWithoutNotify(ClonedIdentityPropertyName, Identity);

            // Only direct child displays are re-identified; deeper levels keep the identities of
            // the source.
            foreach (var child in parentDisplay.Displays)
            {
                // The old identity must be stored before Initialize overwrites it.
                child.SetValueWithoutNotify(ClonedIdentityPropertyName, child.Identity);
                child.Initialize(parentDisplay.Identity);

                foreach (var parameterSetModel in child.ParameterSets)
                {
                    parameterSetModel.Initialize(parameterSetModel.Identity);
                    foreach (var parameterModel in parameterSetModel.Parameters)
                    {
                        parameterModel.Initialize(parameterModel.Identity);
                    }
                }
            }

            foreach (var parameterSetModel in parentDisplay.ParameterSets)
            {
                parameterSetModel.Initialize(parameterSetModel.Identity);
                foreach (var parameterModel in parameterSetModel.Parameters)
                {
                    parameterModel.Initialize(parameterModel.Identity);
                }
            }
        }

        /// <inheritdoc />
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // Restores the empty-list rule when saved data has no parameter sets.
            if (ParameterSets == null)
            {
                ParameterSets = new List<ParameterSetModel>();
            }
        }

        #endregion Public Methods

        /// <summary>
        ///     Called when [serializing].
        /// </summary>
        /// <param name="context">The context.</param>
        [System.Runtime.Serialization.OnSerializing]
        protected void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // The clone marker is never written out, so saved data and fresh clones do not carry
            // it.
            RemoveValue(ClonedIdentityPropertyName);

            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            // Sets flagged IsBackgroundParameter are removed from the live model, not just from
            // the output. A stored "True" string also counts, because TryGetValue converts it.
            for (int i = ParameterSets.Count - 1; i >= 0; i--)
            {
                if (ParameterSets[i].TryGetValue<bool>("IsBackgroundParameter", out var isBackgroundParameter) && isBackgroundParameter)
                {
                    ParameterSets.RemoveAt(i);
                }
            }
        }
    }
}
