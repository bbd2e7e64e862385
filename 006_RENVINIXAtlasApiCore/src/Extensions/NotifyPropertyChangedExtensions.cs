using System;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Core.System;
using System.Linq.Expressions;

namespace RENVINIX.Atlas.Api.Core.Extensions
{
    public static class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// Adds an event handler for the property change event for the specified property
        /// </summary>
        /// <returns>
        /// An <see cref="IDisposable"/> used to unsubscribe from the property change event
        /// </returns>
        /// <typeparam name="TSource">
        /// The type on which the property resides
        /// </typeparam>
        /// <typeparam name="TProperty">
        /// The type which the subscribed property exposes
        /// </typeparam>
        /// <param name="bindable">
        /// The object to subscribe based off <see cref="INotifyPropertyChanged"/>.
        /// </param>
        /// <param name="propertyExpression">
        /// An expression that identifies the property for which the event handler is called.  
        /// <example>
        ///   <code>
        /// <see cref="NotifyPropertyChangedExtensions.SubscribeToPropertyChangedEvent{T, TProperty}" />(vm => vm.Username, OnUsernameChanged)
        ///   </code>
        /// </example>
        /// </param>
        /// <param name="handler">
        /// A delegate that specifies the method that will handle the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </param>
        public static IDisposable SubscribeToPropertyChangedEvent<TSource, TProperty>(this TSource bindable, Expression<Func<TSource, TProperty>> propertyExpression, Action<TProperty> handler) where TSource : INotifyPropertyChanged
        {
            // Only the property name is kept for matching, so a nested path like vm => vm.A.B
            // matches changes named B raised by bindable.
            var propertyName = propertyExpression.GetPropertyInfo().Name;
            // Compiled once here, not per event, because compiling an expression tree is costly.
            var propertyGetter = propertyExpression.Compile();

            PropertyChangedEventHandler eventHandlerFunc = (sender, args) =>
            {
                // A null or empty PropertyName, which by convention means all properties changed,
                // does not match and is ignored.
                if (args.PropertyName != propertyName)
                {
                    return;
                }

                // The value is read from bindable, not from sender, so the handler always gets the
                // subscribed object's current value.
                var propertyValue = propertyGetter(bindable);

                handler(propertyValue);
            };

            bindable.PropertyChanged += eventHandlerFunc;

            // Disposing removes this exact delegate; until then the event keeps the handler and
            // its captures reachable from bindable.
            return new DelegateDisposable(() => bindable.PropertyChanged -= eventHandlerFunc);
        }
    }
}
