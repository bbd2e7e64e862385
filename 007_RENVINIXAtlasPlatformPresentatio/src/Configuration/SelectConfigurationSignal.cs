using System;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// A signal that opens the configuration window and changes the current view to show the configuration for the given sub category.
    /// </summary>
    public sealed class SelectConfigurationSignal : ISignal
    {
        #region Constants

        /// <summary>
        /// Created once per process, so all instances share one id, but the id differs between runs
        /// and must not be persisted.
        /// </summary>
        private static readonly Guid ID = Guid.NewGuid();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="SelectConfigurationSignal"/>.
        /// </summary>
        /// <param name="category">The name of the category that shall be selected in the configuration dialog.</param>
        /// <param name="subCategory">The name of the sub category that shall be selected in the configuration dialog.</param>
        public SelectConfigurationSignal(string category, string subCategory)
        {
            Category = category;
            SubCategory = subCategory;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the category that shall be selected in the configuration dialog.
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// Gets the identifier for the signal. This is a static identifier that is the same for all signal instances.
        /// </summary>
        public Guid SignalId { get { return ID; } }

        /// <summary>
        /// Gets the name of the sub category that shall be selected in the configuration dialog.
        /// </summary>
        public string SubCategory { get; private set; }

        #endregion


    }
}
