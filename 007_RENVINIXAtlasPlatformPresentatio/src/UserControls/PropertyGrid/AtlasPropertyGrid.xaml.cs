/*
 * Wraps an Actipro property grid: the control's DataObject is forwarded to the inner
 * MainPropertyGrid, editor buttons are wired up, a hierarchy column is added and the item context
 * menu is customized. When DataObject changes, the callback moves its DisplayViewModelChanged
 * subscription from the old object to the new one and pushes the new value to the inner grid. That
 * push runs again whenever the event fires, and the inner grid stays empty while a
 * display-properties object has no display view model. Editor buttons reach dialogs through the
 * target's DisplayViewModel.DialogProvider, and the map definition button goes through
 * ShowPropertyDialogCommand.
 */
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking.Primitives;
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Grids.Models;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    public partial class AtlasPropertyGrid : UserControl
    {
        /// <summary>
        /// The handler currently subscribed to the bound object's DisplayViewModelChanged, kept so
        /// the next DataObject change can unsubscribe exactly this delegate.
        /// </summary>
        private EventHandler displayViewModelChangedHandler;

        public AtlasPropertyGrid()
        {
            // XAML must load first, because the following steps use MainPropertyGrid, the editors
            // and the PropertyLevelTemplate resource that it defines.
            InitializeComponent();
            InitializeAdditionalColumn();
            InitializeDialogEditorButtonCommands();
        }

        public ICommand ShowPropertyDialogCommand
        {
            get { return (ICommand)this.GetValue(ShowPropertyDialogCommandProperty); }
            set { this.SetValue(ShowPropertyDialogCommandProperty, value); }
        }

        private void InitializeDialogEditorButtonCommands()
        {
            // Opens the color bar dialog with an empty id and no view model; if the parameter is
            // not a property model or its target is not display properties, nothing is shown.
            this.ColorBarEditor.ButtonCommand = new DelegateCommand<object>(p =>
            {
                ((p as IPropertyModel)?.Target as IDisplayPropertiesViewModel)?.DisplayViewModel.DialogProvider.ShowColorBarDialog(Guid.Empty, (IColorBarViewModel)null);
            });

            // Set as a local value; the map definition button runs whatever this property holds
            // when clicked, so replacing it changes that button's behaviour.
            this.ShowPropertyDialogCommand = new DelegateCommand<IPropertyModel>(this.HandleShowPropertyDialogCommand);
            this.MapDefinitionFileEditor.ButtonCommand = new DelegateCommand<object>(p =>
            {
                if (p is IPropertyModel propertyModel)
                {
                    ShowPropertyDialogCommand.Execute(propertyModel);
                }
            });
        }

        /// <summary>
        /// Shows an open-file dialog filtered to .3d files and seeded with the property's current
        /// text, then writes back only a non-empty path; if the target is not display properties,
        /// the path is null and the value stays unchanged.
        /// </summary>
        void HandleShowPropertyDialogCommand(IPropertyModel propertyModel)
        {
            var displayViewmodel = propertyModel.Target as IDisplayPropertiesViewModel;
            var value = propertyModel.ValueAsString;
            string path = displayViewmodel?.DisplayViewModel.DialogProvider.ShowOpenFileDialog("3D Files|*.3d|All Files|*.*", value);
            if (!string.IsNullOrEmpty(path))
                propertyModel.Value = path;
        }

        public static readonly DependencyProperty DataObjectProperty = DependencyProperty.Register("DataObject", typeof(object), typeof(AtlasPropertyGrid),
            new PropertyMetadata(null, DataObjectPropertyChangedCallback));

        /// <summary>
        /// The default is a shared empty sequence, so readers get an empty enumeration rather than
        /// null unless null is set explicitly.
        /// </summary>
        public static readonly DependencyProperty DataObjectsProperty = DependencyProperty.Register("DataObjects", typeof(IEnumerable), typeof(AtlasPropertyGrid),
            new PropertyMetadata(System.Linq.Enumerable.Empty<object>()));

        public static readonly DependencyProperty ShowPropertyDialogCommandProperty = DependencyProperty.Register("ShowPropertyDialogCommand", typeof(ICommand), typeof(AtlasPropertyGrid),
            new PropertyMetadata(null));

        public object DataObject
        {
            get { return this.GetValue(DataObjectProperty); }
            set { this.SetValue(DataObjectProperty, value); }
        }

        public IEnumerable DataObjects
        {
            get { return (IEnumerable)this.GetValue(DataObjectsProperty); }
            set { this.SetValue(DataObjectsProperty, value); }
        }

        private static void DataObjectPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = (AtlasPropertyGrid)dependencyObject;
            // Captures the arguments of this change, so a later DisplayViewModelChanged reapplies
            // this same NewValue to the inner grid.
            EventHandler handler = (sender, args) => SetInternalPropertyGridDataObject(control, eventArgs);

            // Each change creates a new delegate, so the stored one must be removed from the old
            // object before it is overwritten; otherwise the old object would keep pushing its
            // stale value into the grid.
            if (eventArgs.OldValue is IDisplayPropertiesViewModel oldDataObject && control.displayViewModelChangedHandler != null)
            {
                oldDataObject.DisplayViewModelChanged -= control.displayViewModelChangedHandler;
            }

            control.displayViewModelChangedHandler = handler;

            // Subscribes whenever the new object is display properties, even before it has a display view model.
            if (eventArgs.NewValue is IDisplayPropertiesViewModel newDataObject)
            {
                newDataObject.DisplayViewModelChanged += handler;
            }

            SetInternalPropertyGridDataObject(control, eventArgs);
        }

        /// <summary>
        /// Initialize the additional column for hierarchy view.
        /// </summary>
        private void InitializeAdditionalColumn()
        {
            var column = new TreeListViewColumn();
            column.CellBorderThickness = new Thickness(0, 0, 1, 0);
            column.CellPadding = new Thickness(3, 0, 3, 0);
            column.CellTemplate = this.FindResource("PropertyLevelTemplate") as DataTemplate;
            column.MinWidth = 16;
            column.Width = GridLength.Auto;

            // Index 1 places the column right after the first column defined in XAML, so that
            // column must already exist.
            this.MainPropertyGrid.Columns.Insert(1, column);
        }

        /// <summary>
        /// Sets the shared suppression flag while the pointer is over the grid, and
        /// MainPropertyGrid_MouseLeave clears it, so the two handlers must stay attached as a pair.
        /// </summary>
        private void MainPropertyGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            IsActiveSuppressor.Suppress = true;
        }

        private void MainPropertyGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            IsActiveSuppressor.Suppress = false;
        }

        /// <summary>
        /// Rebuilds the menu only for Atlas property models; commands come from the DataContext as
        /// PropertiesViewModelBase, so any other DataContext yields entries with no command.
        /// </summary>
        private void OnPropertyGridItemMenuRequested(object sender, ActiproSoftware.Windows.Controls.Grids.TreeListBoxItemMenuEventArgs e)
        {
            var model = e.Item as IAtlasPropertyModel;
            if (e.Menu != null && model != null)
            {
                var dataViewModel = this.DataContext as PropertiesViewModelBase;
                // Drops the first two existing entries, so the menu must hold at least two; with
                // fewer, RemoveAt throws ArgumentOutOfRangeException.
                e.Menu.Items.RemoveAt(0);
                e.Menu.Items.RemoveAt(0);
                e.Menu.Items.Add(new Separator());
                var item = new MenuItem
                {
                    Header = Properties.PresentationResources.MenuPropertyGridMakeItemGlobal,
                    Command = dataViewModel?.MakeGlobalValueCommand,
                    CommandParameter = model
                };
                e.Menu.Items.Add(item);
                item = new MenuItem
                {
                    Header = Properties.PresentationResources.MenuPropertyGridForceItemGlobal,
                    Command = dataViewModel?.ForceGlobalValueCommand,
                    CommandParameter = model
                };
                e.Menu.Items.Add(item);
                item = new MenuItem
                {
                    Header = Properties.PresentationResources.MenuPropertyGridClearGlobalValue,
                    Command = dataViewModel?.ClearGlobalValueCommand,
                    CommandParameter = model
                };
                e.Menu.Items.Add(item);
                item = new MenuItem()
                {
                    Header = Properties.PresentationResources.MenuPropertyGridClearLocalValue,
                    Command = dataViewModel?.ClearLocalValueCommand,
                    CommandParameter = model
                };
                e.Menu.Items.Add(item);
                // Sync to primary is offered only for properties whose target is not a
                // display-properties view model.
                if (!(model.Target is IDisplayPropertiesViewModel))
                {
                    item = new MenuItem()
                    {
                        Header = Properties.PresentationResources.MenuPropertyGridSyncToPrimaryValue,
                        Command = dataViewModel?.SyncToPrimaryCommand,
                        CommandParameter = model
                    };
                    e.Menu.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Example: a display-properties object whose DisplayViewModel is null clears the grid;
        /// once DisplayViewModelChanged fires with a view model set, the grid's null differs from
        /// NewValue, so the object is assigned. The Equals check skips reassigning an unchanged
        /// object, and the grid is invalidated in every case.
        /// </summary>
        private static void SetInternalPropertyGridDataObject(AtlasPropertyGrid control, DependencyPropertyChangedEventArgs eventArgs)
        {

            if (eventArgs.NewValue is IDisplayPropertiesViewModel dataObject && dataObject.DisplayViewModel == null)
            {
                control.MainPropertyGrid.DataObject = null;
            }
            else if (!Equals(control.MainPropertyGrid.DataObject, eventArgs.NewValue))
            {
                control.MainPropertyGrid.DataObject = eventArgs.NewValue;
            }
            control.MainPropertyGrid.InvalidateVisual();
        }
    }
}
