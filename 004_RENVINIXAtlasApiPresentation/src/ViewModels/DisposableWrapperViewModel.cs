/*
 * Abstract disposable bindable view model that wraps a model instance, stored by the constructor
 * and replaceable by subclasses.
 */
namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    public abstract class DisposableWrapperViewModel<T> : Core.Presentation.DisposableBindableBase
    {
        public T Model { get; protected set; }

        protected DisposableWrapperViewModel(T model)
        {
            Model = model;
        }
    }
}
