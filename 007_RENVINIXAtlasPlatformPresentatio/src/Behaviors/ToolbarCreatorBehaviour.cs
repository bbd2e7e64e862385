/*
 * Builds a ToolBarTray's toolbars from toolbar container view models. Setting the ItemsSource
 * attached property clears the tray, keeping a toolbar named "MainMenu", then adds one ToolBar per
 * container and one Button per item. An item with an image gets an icon-and-text button; one
 * without gets a text-only button. IsEnabled, Band and BandIndex are bound one-way to the view
 * models, so they follow later changes, while names, images, tooltips and commands are copied once
 * at build time. The tray is rebuilt only when the property value itself changes; nothing here
 * watches the collection's contents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation.Toolbar;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class ToolbarCreatorBehaviour
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.RegisterAttached(
                "ItemsSource",
                typeof(IEnumerable<IToolbarContainerViewModel>),
                typeof(ToolbarCreatorBehaviour),
                new UIPropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Removes every toolbar except the first one named "MainMenu", so each rebuild replaces
        /// the previously generated toolbars.
        /// </summary>
        private static void ClearToolbar(ToolBarTray toolBarTray)
        {
            // When we clear the Toolbar we want to preserve its first toolbar which includes the MainMenu
            var mainMenuToolbar = toolBarTray.ToolBars.FirstOrDefault(toolBar => toolBar.Name == "MainMenu");
            toolBarTray.ToolBars.Clear();

            if (mainMenuToolbar != null)
            {
                // Re-added after Clear, so the preserved toolbar ends up first in the tray's
                // collection.
                toolBarTray.ToolBars.Add(mainMenuToolbar);
            }
        }

        /// <summary>
        /// Binds straight to the item as Source, so the control follows that property without
        /// depending on its DataContext.
        /// </summary>
        private static Binding CreateBinding(IToolbarItemViewModel toolbarItem, string path)
        {
            return new Binding()
            {
                Source = toolbarItem,
                Path = new PropertyPath(path),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
        }

        /// <summary>
        /// Same one-way binding, but sourced from a container, for Band and BandIndex.
        /// </summary>
        private static Binding CreateBinding(IToolbarContainerViewModel toolbarContainerItem, string path)
        {
            return new Binding()
            {
                Source = toolbarContainerItem,
                Path = new PropertyPath(path),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
        }

        /// <summary>
        /// Lays out a 16x16 icon and the item name side by side as the button content.
        /// </summary>
        private static Button CreateToolbarButtonWithImage(IToolbarItemViewModel toolbarItem)
        {
            Button myButton = new()
            {
                Command = toolbarItem.Command
            };
            BindingOperations.SetBinding(myButton, Button.IsEnabledProperty, CreateBinding(toolbarItem, "IsEnabled"));

            var myStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };

            var myImage = new Image
            {
                Width = 16,
                Height = 16,
                VerticalAlignment = VerticalAlignment.Center,
                Stretch = Stretch.Fill
            };

            var image = new BitmapImage();
            // UriSource must be set between BeginInit and EndInit for the bitmap to load from the
            // item's URI.
            image.BeginInit();
            image.UriSource = toolbarItem.Image;
            image.EndInit();
            myImage.Source = image;

            var myTextBlock = new TextBlock()
            {
                Text = toolbarItem.Name,
                Margin = new Thickness(3, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            myStackPanel.Children.Add(myImage);
            myStackPanel.Children.Add(myTextBlock);
            myButton.Content = myStackPanel;

            // An empty or null tooltip leaves the button without one.
            if (!string.IsNullOrEmpty(toolbarItem.ToolTip))
            {
                myButton.ToolTip = toolbarItem.ToolTip;
            }

            // Built from the tooltip even when it is empty. For example, a tooltip of "Save" gives
            // "Save_ToolBarButton", and a null tooltip gives "_ToolBarButton".
            myButton.SetValue(AutomationProperties.AutomationIdProperty, $"{toolbarItem.ToolTip}_ToolBarButton");

            return myButton;
        }

        private static Button CreateToolbarButtonWithoutImage(IToolbarItemViewModel toolbarItem)
        {
            // The text-only variant sets no tooltip or automation id.
            Button myButton = new() {
                Command = toolbarItem.Command,
                Content = toolbarItem.Name
            };
            BindingOperations.SetBinding(myButton, Button.IsEnabledProperty, CreateBinding(toolbarItem, "IsEnabled"));
            return myButton;
        }

        public static IEnumerable<IToolbarContainerViewModel> GetItemsSource(ToolBarTray toolBarTray)
        {
            return (IEnumerable<IToolbarContainerViewModel>)toolBarTray.GetValue(ItemsSourceProperty);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarTray toolBarTray = d as ToolBarTray;
            // Attached to anything other than a ToolBarTray, the property does nothing.
            if (toolBarTray == null)
            {
                return;
            }

            // A null or non-matching new value returns before clearing, so the existing toolbars
            // stay in place.
            if (e.NewValue is not IEnumerable<IToolbarContainerViewModel> toolbarContainers) {
                return;
            }

            ClearToolbar(toolBarTray);
            foreach (var toolbarContainer in toolbarContainers)
            {
                // The ToolBar's Name comes from the container's Name passed through
                // RemoveWhitespace.
                var toolbar = new ToolBar() { Name = toolbarContainer.Name.RemoveWhitespace() };
                foreach (var toolbarItem in toolbarContainer.ToolbarItems)
                {
                    // An item's Image URI decides the button layout; a null URI takes the
                    // text-only path.
                    if (toolbarItem.Image != null)
                    {
                        toolbar.Items.Add(CreateToolbarButtonWithImage(toolbarItem));
                    }
                    else
                    {
                        toolbar.Items.Add(CreateToolbarButtonWithoutImage(toolbarItem));
                    }
                }

                // Band and BandIndex place the toolbar within the tray and track later changes on
                // the container.
                BindingOperations.SetBinding(toolbar, ToolBar.BandProperty, CreateBinding(toolbarContainer, "Band"));
                BindingOperations.SetBinding(toolbar, ToolBar.BandIndexProperty, CreateBinding(toolbarContainer, "BandIndex"));
                // Toolbars are appended in source order after any preserved "MainMenu" toolbar.
                toolBarTray.ToolBars.Add(toolbar);
            }
        }

        public static void SetItemsSource(ToolBarTray toolBarTray, IEnumerable<IToolbarContainerViewModel> toolbarContainers)
        {
            toolBarTray.SetValue(ItemsSourceProperty, toolbarContainers);
        }
    }
}
