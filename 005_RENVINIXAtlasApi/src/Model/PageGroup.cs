using System;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Model for DockGroup.
    /// </summary>
    /// <seealso cref="EntityBase" />
    [System.Serializable]
    public class PageGroup : EntityBase
    {
        #region Public Properties

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is the primary dock group that contains the visible pins and
        ///     trigger point displays.
        /// </summary>
        /// <value><c>true</c> if this instance is primary; otherwise, <c>false</c>.</value>
        public bool IsPrimary { get; set; }

        /// <summary>
        ///     Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public Guid UniqueId { get; set; }

        #endregion Public Properties
    }
}
