/*
 * Builds display views and view models from registrations looked up by display name, resolving
 * each type through the component resolver. Views are resolved directly and are not tracked
 * afterwards. View models are resolved wrapped in Autofac's Owned<T>, and the wrapper is stored in
 * a concurrent map keyed by the view model. When the view model raises Disposed, the handler
 * unsubscribes, removes the map entry and disposes the wrapper, which releases what it owns.
 */
using Autofac.Features.OwnedInstances;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Displays
{
    internal sealed class DisplayFactory : IDisplayFactory
    {
        private readonly IComponentResolver componentResolver;
        private readonly IDisplayRegistry displayRegistry;
        private readonly ILogger logger;
        /// <summary>
        /// Maps each tracked view model to its Owned&lt;T&gt; wrapper; an entry stays until that
        /// view model raises Disposed.
        /// </summary>
        private readonly ConcurrentDictionary<INotifyOfDisposal, IDisposable> ownedInstanceOwners =
            new ConcurrentDictionary<INotifyOfDisposal, IDisposable>();

        public DisplayFactory(IComponentResolver componentResolver, IDisplayRegistry displayRegistry, ILogger logger)
        {
            this.componentResolver = componentResolver;
            this.displayRegistry = displayRegistry;
            this.logger = logger;
        }

        public object CreateDisplay(string displayName)
        {
            // An unknown name is logged as a warning and yields null rather than throwing.
            var registration = displayRegistry.GetRegistration(displayName);
            if (registration == null)
            {
                logger.Warning("Unable to find display registration: {0}", displayName);
                return null;
            }

            // Resolved with an empty parameter list, so only the container's own registrations
            // supply constructor arguments.
            var display = componentResolver.Resolve(registration.DisplayViewType, new Autofac.Core.Parameter[0]);

            return display;
        }

        public object CreateViewModel(string displayName)
        {
            IDisplayViewModel displayViewModel = null;
            var registration = displayRegistry.GetRegistration(displayName);
            if (registration != null)
            {
                displayViewModel = (IDisplayViewModel)ResolveOwnedInstance(registration.DisplayViewModelType);
                // Key is set from the registration's DisplayName rather than from the lookup
                // argument.
                displayViewModel.Key = registration.DisplayName;

                // A null or empty name leaves the view model's own default in place.
                if (!string.IsNullOrEmpty(registration.DisplayPropertiesName))
                {
                    displayViewModel.DisplayPropertiesViewName = registration.DisplayPropertiesName;
                }

                if (!string.IsNullOrEmpty(registration.ParameterPropertiesName))
                {
                    displayViewModel.ParameterPropertiesViewName = registration.ParameterPropertiesName;
                }
            }

            return displayViewModel;
        }

        private void OnOwnedInstanceDisposed(object sender, EventArgs eventArgs)
        {
            var owned = (INotifyOfDisposal)sender;
            // Unsubscribing first and removing with TryRemove mean the wrapper is disposed at most
            // once, even if Disposed fires again.
            owned.Disposed -= OnOwnedInstanceDisposed;

            if (ownedInstanceOwners.TryRemove(owned, out var disposable))
            {
                disposable.Dispose();
            }
        }

        private object ResolveOwnedInstance(Type type)
        {
            // The target type is known only as a Type, so the generic type is closed at runtime;
            // for example, FooViewModel becomes Owned<FooViewModel>.
            var ownedType = typeof(Owned<>).MakeGenericType(type);
            var owner = componentResolver.Resolve(ownedType, new Autofac.Core.Parameter[0]);

            // The wrapper is only known as object here, so its Value is read through reflection.
            var valueProperty = ownedType.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
            var valueGetter = valueProperty.GetGetMethod();
            var resolvedInstance = valueGetter.Invoke(owner, new object[0]) as INotifyOfDisposal;

            // If the value does not implement INotifyOfDisposal, the as-cast gives null: the
            // wrapper is not stored and null is returned.
            if (resolvedInstance != null)
            {
                // TryAdd leaves an existing entry for the same instance unchanged.
                ownedInstanceOwners.TryAdd(resolvedInstance, (IDisposable)owner);
                resolvedInstance.Disposed += OnOwnedInstanceDisposed;
            }

            return resolvedInstance;
        }
    }
}
