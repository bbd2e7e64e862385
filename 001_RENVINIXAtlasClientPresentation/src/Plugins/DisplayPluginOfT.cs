using System;
using System.Reflection;
using System.Windows.Controls;
using Autofac;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Client.Presentation.Displays;
using RENVINIX.Atlas.Client.Platform.Plugins;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    /// <summary>
    /// Represents a display plugin.
    /// <para>A display plugin is a wrapper around a view / view-model pair that constitute a visualisation within the client Display application.</para>
    /// </summary>
    /// <typeparam name="TDisplayPlugin">The <see cref="IDisplayPlugin" /> type that will be registered.</typeparam>
    /// <remarks>Implementing classes must have a public constructor to support object creation.</remarks>
	public abstract class DisplayPlugin<TDisplayPlugin> : IDisplayPlugin
        where TDisplayPlugin : IDisplayPlugin
    {
        /// <summary>
        /// Gets the <see cref="Type"/> representing the <see cref="IDisplayPlugin"/> that is to be registered.
        /// </summary>
        public Type DisplayPluginType { get; } = typeof(TDisplayPlugin);

        /// <summary>
        /// Initializes the <see cref="DisplayPlugin{TDisplayPlugin}" /> instance.
        /// Derived classes must have a public default constructor.
        /// </summary>
        protected DisplayPlugin()
        {
            // The constructor throws if the derived type lacks a valid DisplayPluginAttribute, so
            // a misdecorated add-in fails as soon as it is created.
            var displayPluginAttribute = GetDisplayPluginAttribute();
            this.IconUri = displayPluginAttribute.IconUri;
            this.View = displayPluginAttribute.View;
            this.ViewModel = displayPluginAttribute.ViewModel;
        }

        /// <summary>
        /// Gets the icon URI for the plugin.
        /// </summary>
        public string IconUri { get; }
        /// <summary>
        /// Gets the <see cref="Type"/> describing the <see cref="UserControl"/> used for visualisation.
        /// </summary>
        public Type View { get; }
        /// <summary>
        /// Gets the <see cref="Type"/> describing the view-model for <see cref="View"/>.
        /// </summary>
        public Type ViewModel { get; }

        /// <summary>
        /// Registers the component with the Autofac <see cref="ContainerBuilder" />.
        /// </summary>
        /// <param name="builder">The <see cref="ContainerBuilder" />.</param>
        public static void Register(ContainerBuilder builder)
        {
            // Both the display plugin and its Atlas wrapper are single instances, so one add-in
            // yields one menu and toolbar registration.
            builder.RegisterSingleInstance<TDisplayPlugin, IDisplayPlugin>();
            builder.RegisterType(typeof(AtlasDisplayPlugin<TDisplayPlugin>)).As<IAtlasDisplayPlugin>().SingleInstance();

            // View and view model types are registered by concrete type so the factory can resolve
            // them by the types stored in the view registry.
            var attribute = GetDisplayPluginAttribute();
            builder.RegisterType(attribute.View);
            builder.RegisterType(attribute.ViewModel);
        }

        /// <summary>
        /// Validates the attribute on every call; View must derive from ContentControl and
        /// ViewModel from DisplayPluginViewModel, otherwise an InvalidOperationException is thrown.
        /// </summary>
        private static DisplayPluginAttribute GetDisplayPluginAttribute()
        {
            var attribute = typeof(TDisplayPlugin).GetCustomAttribute<DisplayPluginAttribute>();
            if (attribute == null)
            {
                throw new InvalidOperationException("The display plugin must be decorated with a DisplayPluginAttribute");
            }
            if (!typeof(ContentControl).IsAssignableFrom(attribute.View))
            {
                throw new InvalidOperationException("The display view must be derived from ContentControl");
            }
            if (!typeof(DisplayPluginViewModel).IsAssignableFrom(attribute.ViewModel))
            {
                throw new InvalidOperationException("The display view model must be derived from DisplayPluginViewModel");
            }
            return attribute;
        }
    }

    /// <summary>
    /// Describes a Display Plugin for RENVINIX.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayPluginAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets icon URI for the plugin.
        /// </summary>
        public string IconUri { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="Type"/> describing the <see cref="UserControl"/> used for visualisation.
        /// </summary>
        public Type View { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="Type"/> describing the view-model, or source for the visualisation.
        /// </summary>
        public Type ViewModel { get; set; }
    }
}
