using Newtonsoft.Json;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Model for Page.
    /// </summary>
    [System.Serializable]
    public class Page : DisplayContainer
    {
        #region Public Properties

        /// <summary>
        ///     Gets or sets the index of the selected composite session.
        /// </summary>
        /// <value>The index of the selected composite session.</value>
        public int CompositeSessionContainerSetNumber { get; set; }

        /// <summary>
        ///     Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is pinned.
        /// </summary>
        /// <value><c>true</c> if this instance is pinned; otherwise, <c>false</c>.</value>
        public bool IsPinned { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; }

        /// <summary>
        ///     Gets or sets the color of the tab.
        /// </summary>
        /// <value>The color of the tab.</value>
        public string TabColour { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        ///     Clones the specified parent item.
        /// </summary>
        /// <param name="parentIdentity">The parent item.</param>
        /// <returns></returns>
        public Page Clone(string parentIdentity)
        {
            if (this == null)
            {
                return null;
            }

            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            // Same JSON round trip as Display.Clone. Serializing runs each child Display's
            // OnSerializing on the source, which strips their clone markers and background
            // parameter sets.
            var clone = JsonConvert.DeserializeObject<Page>(JsonConvert.SerializeObject(this, settings), settings);
            clone.Initialize(parentIdentity);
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
            // Identity is "Page" followed by 32 hex digits, the Guid in "N" form.
            Identity = nameof(Page) + System.Guid.NewGuid().ToString("N");
            ParentIdentity = parentIdentity;
        }

        /// <inheritdoc />
        public override void OnClone(EntityBase parentItem)
        {
            // parentItem is the copy made by Clone.
            var parentPage = (Page)parentItem;

            // Re-identifies two levels, top-level displays and their direct children; deeper
            // displays keep the identities of the source.
            foreach (var display in parentPage.Displays)
            {
                CloneDisplays(display, parentPage.Identity);

                foreach (var childDisplay in display.Displays)
                {
                    CloneDisplays(childDisplay, display.Identity);
                }
            }
        }

        private void CloneDisplays(Display display, string parentIdentity)
        {
            // Records the old identity before Initialize replaces it, so each copied display can
            // be matched to its source.
            display.SetValueWithoutNotify(Display.ClonedIdentityPropertyName, display.Identity);
            display.Initialize(parentIdentity);

            foreach (var parameterSetModel in display.ParameterSets)
            {
                // Parameter sets and parameters only get new Guids. EntityBase.Initialize ignores
                // its argument, so their Identity is unchanged.
                parameterSetModel.Initialize(parameterSetModel.Identity);
                foreach (var parameterModel in parameterSetModel.Parameters)
                {
                    parameterModel.Initialize(parameterModel.Identity);
                }
            }
        }

        #endregion Public Methods
    }
}
