using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

#pragma warning disable CA1416

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    ///     Class containing the configuration view logic.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ConfigurationView: UserControl, IConfigurationView
    {
        /// <summary>
        ///     initializes a new instance <see cref="ConfigurationView" /> class.
        /// </summary>
        public ConfigurationView()
        {
            // Initialise runs on Loaded rather than here because the DataContext is usually
            // assigned after construction; calling it now would find no view model.
            InitializeComponent();
            Loaded += WindowLoaded;
        }

        /// <summary>
        /// Static, so it holds the last window passed to any instance; it is replaced each time
        /// ParentWindow is set with a view model present.
        /// </summary>
        public static IWindow ConfigurationWindow { get; private set; }

        /// <summary>
        ///     Sets the parentwindow property
        /// </summary>
        public IWindow ParentWindow
        {
            set
            {
                // If no IConfigurationViewModel is bound yet, the value is dropped and neither the
                // view model nor ConfigurationWindow is updated.
                if (DataContext is IConfigurationViewModel viewModel)
                {
                    viewModel.ParentWindow = value;
                    ConfigurationWindow = value;
                }
            }
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is IConfigurationViewModel viewModel)
            {
                // Showing reloads the stored configuration, and hiding discards pending edits. A
                // window hidden after Save has already saved, so the undo that follows is assumed
                // to find nothing pending.
                if ((bool) e.NewValue) { viewModel.ReloadConfig(); }
                else
                {
                    viewModel.UndoConfigChanges();
                }
            }
        }

        private void HandleSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A sub-category selected in the tree becomes the view model's selection, which shows
            // its page; a category heading has no page.
            if (DataContext is ConfigurationViewModel viewModel && e.NewValue is ICategoryElement element) { viewModel.SelectedCategory = element; }
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as IConfigurationViewModel)?.Initialise();
        }

        #region Properties

        /// <summary>
        ///     View DataContext
        /// </summary>
        object IView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }

        #endregion
    }
}
