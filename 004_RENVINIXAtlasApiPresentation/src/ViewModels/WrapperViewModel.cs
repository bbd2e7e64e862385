using RENVINIX.Atlas.Api.Core.Presentation;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// Wraps a single element of type <typeparamref name="T"/>, which makes it much easier to create collections of various types, but still can notify of property change events
    /// </summary>
    /// <typeparam name="T">Wrapped element type</typeparam>
    /// <seealso cref="BindableBase" />
    public abstract class WrapperViewModel<T> : BindableBase
    {
        /// <summary>
        /// Wraps a single element of type <typeparamref name="T"/>, which makes it much easier to create collections of various types, but still can notify of property change events
        /// </summary>
        /// <param name="model"></param>
        protected WrapperViewModel(T model)
        {
            // T is unconstrained here, so model may be null. Assigning Model, here or later
            // through the protected setter, raises no PropertyChanged.
            this.Model = model;
        }

        /// <summary>
        /// Gets a reference to the wrapped element.  Can be used away from within the view model to extract the data from the ViewModel.
        /// </summary>
        public T Model { get; protected set; }
    }
}
