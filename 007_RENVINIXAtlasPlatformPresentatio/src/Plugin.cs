/*
 * Sets up this presentation assembly when the plugin host initialises it. Initialise merges the
 * property-grid editor resources into the application and points the service locator at the
 * plugin's component context. It then registers workbook serializers, file format adapters, and
 * configuration and print views with their registries. Serializer and adapter registrations pass
 * factories that resolve from the container, so instances are created only when a registry invokes
 * them, not during start-up.
 */
using System;
using System.Windows;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.PrintOptions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.WorkBooks;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    internal sealed class Plugin : IAtlasPlugin, IPluginVersionInfo
    {
        private readonly IComponentContext componentContext;
        private readonly IFactory<ISerializer<Workbook>> workbookSerializationFactory;
        private readonly IFileSerializer fileSerializer;
        private readonly IViewRegistry viewRegistry;

        /// <summary>
        ///     Initialises a new instance of the <see cref="Plugin" /> class.
        /// </summary>
        /// <param name="componentContext">The component context.</param>
        /// <param name="workbookSerializationFactory">The workbook serialization factory.</param>
        /// <param name="fileSerializer">The serializer.</param>
        /// <param name="viewRegistry">The view registry.</param>
        public Plugin(IComponentContext componentContext, IFactory<ISerializer<Workbook>> workbookSerializationFactory, IFileSerializer fileSerializer, IViewRegistry viewRegistry)
        {
            this.componentContext = componentContext;
            this.workbookSerializationFactory = workbookSerializationFactory;
            this.fileSerializer = fileSerializer;
            this.viewRegistry = viewRegistry;
        }

        public string AssemblyFileVersion { get; }

        public string AssemblyVersion { get; }

        public string DisplayName { get; }

        public Guid Identifier { get; }

        public bool IsEnabled { get; set; }

        public string Name { get; }

        /// <summary>
        /// Initialises the instance.
        /// </summary>
        public void Initialise()
        {
            // Runs first and needs Application.Current to exist, since the dictionary is merged
            // into the running application.
            MergeEditorsIntoApplicationResources();

            //  set the service locator's component context to the context passed into the plugin
            ServiceLocator.SetComponentContext(componentContext);
            // The normal and temporary workbook extensions map to the same default serializer;
            // only the XML extension gets its own.
            workbookSerializationFactory.Register(PlatformResources.WorkbookExtension, () => componentContext.Resolve<DefaultWorkbookSerializer>());
            workbookSerializationFactory.Register(PlatformResources.WorkbookExtensionTemporary, () => componentContext.Resolve<DefaultWorkbookSerializer>());
            workbookSerializationFactory.Register(PlatformResources.WorkbookXMLExtension, () => componentContext.Resolve<XmlWorkbookSerializer>());

            fileSerializer.Register(PlatformResources.DisplayExtension, () => componentContext.Resolve<DefaultWorkBookElementFormatAdapter>());
            // Displays and pages are registered twice, once by file extension and once by
            // assembly-qualified type name, so a lookup by either key reaches the same adapter.
            fileSerializer.Register(typeof(Display).AssemblyQualifiedName, () => componentContext.Resolve<DefaultWorkBookElementFormatAdapter>());

            fileSerializer.Register(PlatformResources.PageExtension, () => componentContext.Resolve<DefaultWorkBookElementFormatAdapter>());
            fileSerializer.Register(typeof(Api.Model.Page).AssemblyQualifiedName, () => componentContext.Resolve<DefaultWorkBookElementFormatAdapter>());

            // The JSON adapter is resolved through its interface, unlike the concrete adapter
            // types registered above.
            fileSerializer.RegisterDefaultFormatAdapter(() => componentContext.Resolve<IJsonFormatAdapter>());

            // Each view name is paired with a view type and its view model type for the registry
            // to resolve later.
            viewRegistry.RegisterView(Api.Presentation.Properties.Resources.SqlServerConfigurationView, typeof(ISqlServerConfigurationView), typeof(ISqlServerConfigurationViewModel));
            viewRegistry.RegisterView(Api.Presentation.Properties.Resources.SqliteConfigurationView, typeof(ISqliteConfigurationView), typeof(ISqliteConfigurationViewModel));
            viewRegistry.RegisterView(PresentationResources.PrintOptionSessionDetailsViewName, typeof(SessionDetailsPrintOptionView), typeof(SessionDetailsPrintOptionViewModel));
        }

        private static void MergeEditorsIntoApplicationResources()
        {
            // The pack URI points to a XAML dictionary compiled into this assembly; once merged,
            // its editor templates are available application-wide.
            var resources = new ResourceDictionary { Source = new Uri("pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/UserControls/PropertyGrid/PropertyGridEditors.xaml") };
            Application.Current.Resources.MergedDictionaries.Add(resources);
        }
    }
}
