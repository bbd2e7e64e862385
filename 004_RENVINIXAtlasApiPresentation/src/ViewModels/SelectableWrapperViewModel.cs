using RENVINIX.Atlas.Api.Core.Presentation;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// A <see cref="WrapperViewModel{T}"/> which supports the concept of being selected.
    /// </summary>
    /// <seealso cref="WrapperViewModel{T}" />
    /// <seealso cref="ISelectable" />
    public class SelectableWrapperViewModel<T> : WrapperViewModel<T>, ISelectable
        where T : class
    {
        /// <summary>
        /// Whether or not this instance is selected
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Creates a new instance of <see cref="SelectableWrapperViewModel{T}"/>.
        /// </summary>
        /// <param name="model">The model.</param>
        public SelectableWrapperViewModel(T model)
            : base(model)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="SelectableWrapperViewModel{T}"/>.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="isSelected">If set to true, this instance will be created in a selected state.</param>
        public SelectableWrapperViewModel(T model, bool isSelected)
            : this(model)
        {
            // Writes the field rather than IsSelected, so constructing in a selected state raises
            // no change notification.
            this.isSelected = isSelected;
        }

        /// <summary>
        /// Gets or sets whether the <see cref="WrapperViewModel{T}.Model"/> is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
