/*
 * A WPF GridView whose columns are generated from a bound collection of IColumnItem descriptions
 * instead of being declared in markup. Assigning ColumnSource rebuilds every column and subscribes
 * to the collection, so any later add, remove, replace or move in the source triggers another full
 * rebuild through HandleCollectionChanged. Each rebuild detaches the Columns change handler,
 * clears Columns, and adds one AtlasGridViewColumn per item in DisplayIndex order, with a cell
 * template chosen by the item's flags and by IsSummaryGrid, then reattaches the handler. When the
 * user drags a header, the resulting Move in Columns is pushed back into an ObservableCollection
 * source by ReorderColumns, or undone by a rebuild when fixed columns would be disturbed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.Loading;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using static System.Windows.FrameworkElement;
using static System.Windows.UIElement;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.TreeListViewControls
{
    public sealed class GridViewExtended : GridView
    {
        /// <summary>
        /// Holds the column descriptions; the change callback rebuilds the columns and moves the
        /// collection-change subscription from the old value to the new one.
        /// </summary>
        public static readonly DependencyProperty ColumnSourceProperty
            = DependencyProperty.Register("ColumnSource", typeof(IEnumerable<IColumnItem>), typeof(GridViewExtended),
                new FrameworkPropertyMetadata(null, OnColumnSourceChanged));

        /// <summary>
        /// Registered with a null default; the constructor supplies the collection, so no
        /// collection object sits in the shared metadata.
        /// </summary>
        public static readonly DependencyProperty CustomSelectedItemsProperty
            = DependencyProperty.Register("CustomSelectedItems", typeof(ObservableCollection<object>), typeof(GridViewExtended),
                new PropertyMetadata(null));

        public GridViewExtended()
        {
            // SetCurrentValue gives each instance its own empty collection without replacing the
            // value source, so a binding or local value set later still wins.
            SetCurrentValue(CustomSelectedItemsProperty, new ObservableCollection<object>());
        }

        /// <summary>
        /// Defaults to false. There is no change callback, so setting it after ColumnSource has no
        /// effect until the columns are rebuilt, for example through RebindCurrentColumns.
        /// </summary>
        public static readonly DependencyProperty IsSummaryGridProperty
            = DependencyProperty.Register("IsSummaryGrid", typeof(bool), typeof(GridViewExtended));

        public IEnumerable<IColumnItem> ColumnSource
        {
            // The "as" cast yields null when the stored value is some other type.
            get { return GetValue(ColumnSourceProperty) as IEnumerable<IColumnItem>; }
            set { SetValue(ColumnSourceProperty, value); }
        }

        public ObservableCollection<object> CustomSelectedItems
        {
            get { return (ObservableCollection<object>) GetValue(CustomSelectedItemsProperty); }
            set { SetValue(CustomSelectedItemsProperty, value); }
        }

        public bool IsSummaryGrid
        {
            get { return (bool) GetValue(IsSummaryGridProperty); }
            set { SetValue(IsSummaryGridProperty, value); }
        }

        //Rebind the columns to the current ColumnSource
        public void RebindCurrentColumns()
        {
            // ColumnSource must be non-null here, because RebindColumns calls OrderBy on it and
            // that throws on null.
            RebindColumns(ColumnSource);
        }

        private static void OnColumnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only GridViewExtended registers this callback, so the cast cannot fail.
            var gridView = (GridViewExtended) sender;

            // A null new value leaves the existing columns in place rather than clearing them.
            if (e.NewValue != null)
            {
                // The build happens before the subscription below, so building the new columns
                // does not itself reach HandleCollectionChanged.
                gridView.RebindColumns(e.NewValue as IEnumerable<IColumnItem>);
            }

            // This event is defined only by the ObservableCollection in the case where
            // columns are set and then moved from the Shared.xaml code.

            if (e.OldValue is INotifyCollectionChanged collection)
            {
                // Unhooking the old collection stops its later changes from rebuilding columns
                // from a source that is no longer bound.
                collection.CollectionChanged -= gridView.HandleCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newValue)
            {
                newValue.CollectionChanged += gridView.HandleCollectionChanged;
            }
        }

        /// <summary>
        /// Runs for every change in Columns while attached, but acts only on Move actions and only
        /// when ColumnSource is an ObservableCollection, because ReorderColumns needs Move on the
        /// source; other source types never receive drag reorders.
        /// </summary>
        private void ColumnsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // In cases where the user reorders columns by dragging them with the mouse, we need to forward this event
            // to the model so that the change is bidirectional.
            // In cases where the user re-arranges the order of columns from a column manager the change will be 
            // initiated from the VM side and therefore this code will not be hit as the operation will be a Replace
            var listOfColumns = ColumnSource as ObservableCollection<IColumnItem>;
            if (listOfColumns != null && e.Action == NotifyCollectionChangedAction.Move)
            {
                // In a summary grid the fixed columns are hidden by RebindColumns, so the
                // locked-position check is skipped and every move is forwarded.
                if (!IsSummaryGrid)
                {
                    // Counts fixed columns, and the check below assumes they occupy the first
                    // positions. The indexes from the Columns event are used directly against the
                    // source list.
                    var lockedColumnCount = listOfColumns.Count(c => c.IsFixedSessionSetColumn);

                    // Only rebind if the locked columns positions did not change.
                    if (listOfColumns[e.OldStartingIndex].IsFixedSessionSetColumn
                        || e.OldStartingIndex >= lockedColumnCount && e.NewStartingIndex < lockedColumnCount)
                    {
                        // The source and its DisplayIndex values are unchanged, so rebuilding from
                        // it puts the columns back where they were, which undoes the drag.
                        RebindColumns(listOfColumns);
                        return;
                    }
                }

                // Also reached for summary grids, where fixed columns may move freely.
                ReorderColumns(listOfColumns, e.OldStartingIndex, e.NewStartingIndex);
            }
        }

        /// <summary>
        /// Ignores the sender and the kind of change, so every change to the source list rebuilds
        /// all columns from the current ColumnSource.
        /// </summary>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebindColumns(ColumnSource);
        }

        /// <summary>
        /// Builds one column per item. Afterwards, Columns holds only generated columns, in
        /// DisplayIndex order.
        /// </summary>
        private void RebindColumns(IEnumerable<IColumnItem> replacementColumns)
        {
            // Remove the event handler as this would otherwise break thinks if ApplyTemplate is called whilst we are working with the GridViewExtended Columns.
            Columns.CollectionChanged -= ColumnsOnCollectionChanged;

            // Columns added in markup or by an earlier rebuild are discarded, so each source item
            // appears exactly once.
            Columns.Clear();

            // A single ColumnConverter instance serves every column; each column's own converter
            // is passed as the ConverterParameter.
            var columnConverter = new ColumnConverter();

            // OrderBy is stable, so items with equal DisplayIndex keep their source order.
            foreach (var column in replacementColumns.OrderBy(x => x.DisplayIndex))
            {
                // bind the GridviewColumn to the IColumnItem content.
                var bindingPath = "[" + column.Name + "]";
                var cellTemplateBinding = new Binding(bindingPath);

                // Without a column converter the raw indexed value is shown, still subject to
                // StringFormat below.
                if (column.Converter != null)
                {
                    cellTemplateBinding.Converter = columnConverter;
                    cellTemplateBinding.ConverterParameter = column.Converter;
                }

                // Format summary columns.
                cellTemplateBinding.StringFormat = column.Format;

                // AtlasGridViewColumn's IsVisible and FixedWidth properties are set below,
                // depending on the column's kind.
                var newColumn = new AtlasGridViewColumn
                {
                    Name = bindingPath
                };

                // Three width and visibility cases. Fixed columns in a summary grid are hidden
                // with no width binding. Read-only columns get a fixed width copied once, so later
                // changes to the item's Width are not picked up. All other columns bind Width
                // two-way, so a user resize is written back to the item.
                if (IsSummaryGrid && column.IsFixedSessionSetColumn)
                {
                    newColumn.SetValue(AtlasGridViewColumn.IsVisibleProperty, false);
                }
                else if (column.IsReadOnly)
                {
                    newColumn.SetValue(AtlasGridViewColumn.FixedWidthProperty, column.Width);
                }
                else
                {
                    newColumn.SetBinding(GridViewColumn.WidthProperty, new Binding("Width")
                    {
                        Source = column,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    // Locked columns get no visibility binding and keep the column's default
                    // visibility whatever the item's IsVisible says.
                    if (!column.IsLocked)
                        newColumn.SetBinding(AtlasGridViewColumn.IsVisibleProperty, new Binding("IsVisible")
                        {
                            Source = column,
                            Mode = BindingMode.TwoWay
                        });
                }


                // The template branches are tested in order and the first match wins. A column
                // flagged both identifier and colour, for example, gets only the identifier
                // template.
                if (column.IsIdentifierColumn)
                {
                    //Setup the cell template
                    var cellTemplate = new DataTemplate();
                    // Identifier cells are laid out as an expander, followed by an inner panel
                    // holding the link image, a checkbox and the text.
                    var expanderFactory = new FrameworkElementFactory(typeof (RowExpander));
                    var cellTemplateTextBlockFactory = new FrameworkElementFactory(typeof (TextBlock));

                    cellTemplateTextBlockFactory.SetBinding(TextBlock.TextProperty, cellTemplateBinding);

                    //StackPanel wrapper.
                    var cellTemplateStackPanelFactory = new FrameworkElementFactory(typeof (StackPanel));
                    cellTemplateStackPanelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                    expanderFactory.SetValue(AutomationProperties.AutomationIdProperty, column.Name + "RowExpander");
                    cellTemplateStackPanelFactory.AppendChild(expanderFactory);

                    //StackPanel to house textblock and image
                    var textblockContentsStackPanel = new FrameworkElementFactory(typeof (StackPanel));
                    textblockContentsStackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

                    var converter = new BooleanToVisibilityConverter();
                    // The same converter and indexer binding drive both the link image and, in a
                    // summary grid, the checkbox, so both appear only for rows whose IsAssociate
                    // entry is true.
                    var isAssociateTypeBinding = new Binding("[IsAssociate]")
                    {
                        Converter = converter
                    };

                    //image
                    var image = new BitmapImage(new Uri("pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/link.png"));
                    var associateElementFactory = new FrameworkElementFactory(typeof(Image));
                    associateElementFactory.SetValue(Image.SourceProperty, image);
                    associateElementFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
                    associateElementFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    associateElementFactory.SetValue(HeightProperty, 12.0);
                    associateElementFactory.SetValue(WidthProperty, 12.0);
                    associateElementFactory.SetBinding(VisibilityProperty, isAssociateTypeBinding);
                    associateElementFactory.SetValue(MarginProperty, new Thickness(5, 0, 5, 0));

                    textblockContentsStackPanel.AppendChild(associateElementFactory);

                    // if summary victory grid, add checkbox instead
                    if (IsSummaryGrid)
                    {
                        var checkboxFactory = new FrameworkElementFactory(typeof (CheckBox));
                        // This binding uses a plain property path rather than the indexer, so it
                        // reads the row's IsChecked property. FallbackValue leaves the box
                        // unchecked when the row has no such property.
                        var checkedBinding = new Binding("IsChecked")
                        {
                            Mode = BindingMode.TwoWay,
                            FallbackValue = false
                        };
                        checkboxFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
                        checkboxFactory.SetValue(MarginProperty, new Thickness(5, 0, 5, 0));
                        checkboxFactory.SetBinding(VisibilityProperty, isAssociateTypeBinding);
                        checkboxFactory.SetBinding(CheckBox.IsCheckedProperty, checkedBinding);

                        textblockContentsStackPanel.AppendChild(checkboxFactory);
                    }
                    else
                    {
                        // Keeping the below to supports the visibility for when the user closes tracks.
                        var isVictoryEnabledTrack = new Binding("[IsCompositeSession]") //summary datacontext is handled manually
                        {
                            Converter = converter
                        };
                        var checkBoxElementFactory = new FrameworkElementFactory(typeof(CheckBox));
                        // Outside summary grids the checkbox toggles the row's IsEnabled property
                        // two-way, and it is visible only when the row's IsCompositeSession entry
                        // is true.
                        var isVictoryEnabled = new Binding("IsEnabled")
                        {
                            Mode = BindingMode.TwoWay,
                            FallbackValue = false
                        };

                        checkBoxElementFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
                        checkBoxElementFactory.SetValue(MarginProperty, new Thickness(5, 0, 5, 0));
                        checkBoxElementFactory.SetBinding(VisibilityProperty, isVictoryEnabledTrack);
                        checkBoxElementFactory.SetBinding(CheckBox.IsCheckedProperty, isVictoryEnabled);

                        textblockContentsStackPanel.AppendChild(checkBoxElementFactory);
                    }

                    // The automation id is derived from the column name, so test tools can find
                    // each column's text.
                    cellTemplateTextBlockFactory.SetValue(AutomationProperties.AutomationIdProperty, column.Name + "TextBlock");
                    textblockContentsStackPanel.AppendChild(cellTemplateTextBlockFactory);
                    cellTemplateStackPanelFactory.AppendChild(textblockContentsStackPanel);

                    // SET this as the template for this gridviewcolumn
                    cellTemplate.VisualTree = cellTemplateStackPanelFactory;
                    // Sealing freezes the template before it is assigned. The factories cannot be
                    // modified after this point.
                    cellTemplate.Seal();
                    newColumn.CellTemplate = cellTemplate;
                }
                else if (column.IsColorColumn)
                {
                    var colorCellTemplate = new DataTemplate();
                    var rectangleFactory = new FrameworkElementFactory(typeof(Rectangle));
                    // The cell value itself is used as the Fill, so it must be a brush or a value
                    // WPF's default conversion can turn into one.
                    var bindingRectangle = new Binding(bindingPath);

                    //SetBinding
                    rectangleFactory.SetBinding(Shape.FillProperty, bindingRectangle);
                    // With zero thickness the black stroke is not drawn, so only the 12 by 12 fill
                    // is visible.
                    rectangleFactory.SetValue(Shape.StrokeThicknessProperty, 0d);
                    rectangleFactory.SetValue(Shape.StrokeProperty,
                        new BrushConverter().ConvertFrom(Colors.Black.ToString()));
                    rectangleFactory.SetValue(HeightProperty, 12.0);
                    rectangleFactory.SetValue(WidthProperty, 12.0);
                    rectangleFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
                    rectangleFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    rectangleFactory.SetValue(AutomationProperties.AutomationIdProperty, "SessionColourRectangle");

                    //Set as template for this gridviewcolumn
                    colorCellTemplate.VisualTree = rectangleFactory;
                    colorCellTemplate.Seal();
                    newColumn.CellTemplate = colorCellTemplate;
                }
                else if (column.IsPinnedColumn && IsSummaryGrid)
                {
                    // Pinned columns get the pin image only in summary grids. Elsewhere they fall
                    // through to the later branches and usually render as text. The image shows
                    // when the row's IsPinned property is true.
                    newColumn.CellTemplate = CreateImageCellTemplate("pack://application:,,,/RENVINIX.Atlas.Plugins.SessionBrowser;component/Resources/Images/MetroDark/Pin16x16.png", "IsPinned");
                }
                else if (column.IsActiveColumn && !IsSummaryGrid)
                {
                    // The active image is used only outside summary grids, and it is visible when
                    // the row's IsActive property is true.
                    newColumn.CellTemplate = CreateImageCellTemplate("pack://application:,,,/RENVINIX.Atlas.Plugins.SessionBrowser;component/Resources/Images/MetroDark/Active16x16.png", "IsActive");
                }
                else if (column.IsAliasColumn)
                {
                    // Alias cells show a colour swatch from the row's SetColor entry, then the
                    // alias text, and outside summary grids a loading line.
                    var aliasTemplate = new DataTemplate();
                    var aliasPanelTemplateFactory = new FrameworkElementFactory(typeof(StackPanel));
                    aliasPanelTemplateFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                    var colorCircleTemplateFactory = new FrameworkElementFactory(typeof(Rectangle));
                    var aliasBindingPath = new Binding(bindingPath);
                    var colorBindingCircle = new Binding("[SetColor]")
                    {
                        Converter = new ColorToSolidBrushConverter()
                    };
                    colorCircleTemplateFactory.SetBinding(Shape.FillProperty, colorBindingCircle);
                    colorCircleTemplateFactory.SetValue(Shape.StrokeThicknessProperty, 0d);
                    colorCircleTemplateFactory.SetValue(Shape.StrokeProperty,
                        new BrushConverter().ConvertFrom(Colors.Black.ToString()));
                    colorCircleTemplateFactory.SetValue(HeightProperty, 12.0);
                    colorCircleTemplateFactory.SetValue(WidthProperty, 12.0);
                    colorCircleTemplateFactory.SetValue(MarginProperty, new Thickness(0, 0, 10, 0));
                    colorCircleTemplateFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
                    colorCircleTemplateFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    colorCircleTemplateFactory.SetValue(AutomationProperties.AutomationIdProperty, "SetColourRectangle");
                    aliasPanelTemplateFactory.AppendChild(colorCircleTemplateFactory);

                    var aliasTemplateFactory = new FrameworkElementFactory(typeof(TextBlock));
                    aliasTemplateFactory.SetBinding(TextBlock.TextProperty, aliasBindingPath);
                    aliasTemplateFactory.SetValue(AutomationProperties.AutomationIdProperty, column.Name + "TextBlock");
                    aliasPanelTemplateFactory.AppendChild(aliasTemplateFactory);

                    if (!IsSummaryGrid)
                    {
                       
                        // setting up the LoaderLine when SetTask is running
                        var loaderLineElement = new FrameworkElementFactory(typeof(LoaderLine));
                        // Unlike the indexer bindings, this reads the IndicatorColor property of
                        // the row object.
                        var indicatorColorBinding = new Binding("IndicatorColor")
                        {
                            Converter = new ColorToSolidBrushConverter()
                        };
                        // A NaN width means automatic sizing, so together with Stretch the line
                        // fills the space left in the panel.
                        loaderLineElement.SetValue(WidthProperty, Double.NaN);
                        loaderLineElement.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                        loaderLineElement.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

                        //don't  know why only IndicatorColorProperty has to be refreshed
                        loaderLineElement.SetBinding(LoaderLine.IndicatorColorProperty, indicatorColorBinding);

                        // the IsLoaing property of the grid should bind its children showing/loading status.IsLoading property.
                        const string IsLoadingPropertyName = "IsLoading";
                        // IsLoading is read twice from the same indexer entry. This binding drives
                        // the line's visibility.
                        var isLoaderLineVisibleBinding = new Binding("[" + IsLoadingPropertyName + "]")
                        {
                            Converter = new BooleanToVisibilityConverter()
                        };

                        loaderLineElement.SetBinding(VisibilityProperty, isLoaderLineVisibleBinding);

                        // The second IsLoading binding passes through BooleanWithCheckConverter
                        // into the line's own IsLoading property.
                        var loaderLineIsLoadingBinding = new Binding("[" + IsLoadingPropertyName + "]")
                        {
                            Converter = new BooleanWithCheckConverter()
                        };

                        //don't know why only IsLoading has to be refresh it whenever it changes parents.IsLoading property
                        loaderLineElement.SetBinding(LoaderLine.IsLoadingProperty, loaderLineIsLoadingBinding);

                        aliasPanelTemplateFactory.AppendChild(loaderLineElement);
                    }

                    aliasTemplate.VisualTree = aliasPanelTemplateFactory;
                    aliasTemplate.Seal();
                    newColumn.CellTemplate = aliasTemplate;
                }
                else if (column.IsDataSourceColumn)
                {
                    // Data source cells show a 14 by 14 icon before the formatted text.
                    var dataSourceTemplate = new DataTemplate();
                    var factory = new FrameworkElementFactory(typeof(TextBlock));
                    factory.SetBinding(TextBlock.TextProperty, cellTemplateBinding);
                    var panelFactory = new FrameworkElementFactory(typeof(StackPanel));
                    panelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                    var converterFactory = new SessionSummaryTypeToImageConverter();
                    // The icon content is computed from the row's State and SessionType entries
                    // together, so a change in either one updates the icon.
                    var multiBinding = new MultiBinding()
                    {
                        Converter = converterFactory
                    };

                    var stateBinding = new Binding("[" + "State" + "]");
                    var typeBinding = new Binding("[" + "SessionType" + "]");
                    multiBinding.Bindings.Add(stateBinding);
                    multiBinding.Bindings.Add(typeBinding);

                    var contentControl = new FrameworkElementFactory(typeof(ContentControl));
                    contentControl.SetBinding(ContentControl.ContentProperty, multiBinding);
                    contentControl.SetValue(WidthProperty, 14.0);
                    contentControl.SetValue(HeightProperty, 14.0);
                    contentControl.SetValue(MarginProperty, new Thickness(5, 0, 5, 0));
                    panelFactory.AppendChild(contentControl);

                    factory.SetValue(AutomationProperties.AutomationIdProperty,
                        (column.Name + "TextBlock"));
                    panelFactory.AppendChild(factory);

                    dataSourceTemplate.VisualTree = panelFactory;
                    dataSourceTemplate.Seal();

                    newColumn.CellTemplate = dataSourceTemplate;
                }
                else if (column.IsStateColumn && IsSummaryGrid)
                {
                    // A Grid without rows or columns stacks its children in one cell, so the text
                    // is drawn over the progress bar. The text is added later, so it is on top.
                    var template = new DataTemplate();
                    var gridFactory = new FrameworkElementFactory(typeof (Grid));
                    gridFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

                    var binding = new Binding(bindingPath);

                    var cellTemplateProgressBarFactory = new FrameworkElementFactory(typeof(ProgressBar));
                    // The range is fixed at 0 to 100, so ExportProgress is treated as a
                    // percentage; a value of 40 fills 40 percent of the bar.
                    cellTemplateProgressBarFactory.SetValue(ProgressBar.MinimumProperty, 0.0);
                    cellTemplateProgressBarFactory.SetValue(ProgressBar.MaximumProperty, 100.0);
                    var fillBrush = new SolidColorBrush(Colors.Gray);
                    cellTemplateProgressBarFactory.SetValue(Control.ForegroundProperty, fillBrush);
                    const string IsExportingPropertyName = "IsExporting";
                    var isExportingBinding = new Binding("[" + IsExportingPropertyName + "]")
                    {
                        Converter = new BooleanToVisibilityConverter()
                    };

                    // The bar is shown only while the row's IsExporting entry is true; otherwise
                    // only the state text is visible.
                    cellTemplateProgressBarFactory.SetBinding(VisibilityProperty, isExportingBinding);

                    var progressBarBinding = new Binding("[" + "ExportProgress" + "]")
                    {
                        Mode = BindingMode.OneWay
                    };

                    cellTemplateProgressBarFactory.SetBinding(RangeBase.ValueProperty, progressBarBinding);

                    gridFactory.AppendChild(cellTemplateProgressBarFactory);

                    var cellTemplateTextBlockFactory = new FrameworkElementFactory(typeof(TextBlock));

                    cellTemplateTextBlockFactory.SetBinding(TextBlock.TextProperty, binding);


                    cellTemplateTextBlockFactory.SetValue(AutomationProperties.AutomationIdProperty, column.Name + "TextBlock");

                    gridFactory.AppendChild(cellTemplateTextBlockFactory);

                    template.VisualTree = gridFactory;
                    template.Seal();
                    newColumn.CellTemplate = template;
                }
                else if (column.DataType == typeof(bool) && !IsSummaryGrid)
                {
                    var factory = new DataTemplate()
                    {
                        DataType = typeof(bool)
                    };
                    
                    var checkBoxFactory = new FrameworkElementFactory(typeof (CheckBox));
                    // Binds by plain property name rather than the indexer path, and two-way, so
                    // ticking the box writes to the row's property of that name.
                    var checkBoxBinding = new Binding(column.Name)
                        {
                            Mode = BindingMode.TwoWay,
                            FallbackValue = false
                        };

                    checkBoxFactory.SetBinding(ToggleButton.IsCheckedProperty, checkBoxBinding);
                    checkBoxFactory.SetValue(AutomationProperties.AutomationIdProperty, "TimelineCheckbox");

                    factory.VisualTree = checkBoxFactory;
                    factory.Seal();

                    newColumn.CellTemplate = factory;
                }
                else
                {
                    // The default case shows the formatted, converted value as read-only text.
                    var textCellTemplate = new DataTemplate();
                    var factory = new FrameworkElementFactory(typeof(TextBlock));
                    factory.SetBinding(TextBlock.TextProperty, cellTemplateBinding);
                    factory.SetValue(AutomationProperties.AutomationIdProperty, column.Name + "TextBlock");

                    textCellTemplate.VisualTree = factory;
                    textCellTemplate.Seal();

                    newColumn.CellTemplate = textCellTemplate;
                }
                // Get the GridViewColumnHeader from the IColumnItem.
                newColumn.SetValue(GridViewColumn.HeaderProperty, column.Header);
                Columns.Add(newColumn);
            }
            // Reattaching only after every column is added keeps the rebuild's own changes from
            // reaching the drag handler.
            Columns.CollectionChanged += ColumnsOnCollectionChanged;
        }

        /// <summary>
        /// Records the dragged order in the source. The bounds check ignores targets outside the
        /// list, and an unchanged index does nothing.
        /// </summary>
        private void ReorderColumns(ObservableCollection<IColumnItem> columnSource, int oldIndex, int newIndex)
        {
            if (newIndex < 0 || newIndex > columnSource.Count() - 1)
            {
                return;
            }

            if (newIndex == oldIndex)
            {
                return;
            }

            // Columns already shows the dropped order, so each item's DisplayIndex is rewritten to
            // its current position. After a drag from 3 to 1, the column now at position 1 gets
            // DisplayIndex 1, and so on.
            for (var i = 0; i < Columns.Count; i++)
            {
                var gridViewcolumn = Columns[i];
                // Columns whose header text is empty are skipped and keep their old DisplayIndex.
                if (string.IsNullOrEmpty(gridViewcolumn.Header.ToString()))

                {
                    continue;
                }

                // Single requires exactly one item with an equal header, so headers must be
                // unique; otherwise it throws.
                var column = columnSource.Single(c => c.Header.Equals(gridViewcolumn.Header));
                column.DisplayIndex = i;
            }
            // Moving the source raises its CollectionChanged, which HandleCollectionChanged
            // answers with a full rebuild ordered by the DisplayIndex values just written.
            columnSource.Move(oldIndex, newIndex);
        }

        /// <summary>
        /// Builds a 16 by 16 image template that is visible only when the row's boolean property at
        /// bindingPath is true. The bitmap is loaded once per call and shared by every cell of the
        /// column.
        /// </summary>
        private DataTemplate CreateImageCellTemplate(string imagePath, string bindingPath)
        {
            var cellTemplate = new DataTemplate();

            // A plain property path, not an indexer, so the row must expose the named property
            // directly.
            var cellTemplateBinding = new Binding(bindingPath)
            {
                Converter = new BooleanToVisibilityConverter()
            };

            var image = new BitmapImage(new Uri(imagePath));

            var imageFactory = new FrameworkElementFactory(typeof(Image));
            imageFactory.SetValue(Image.SourceProperty, image);
            imageFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            imageFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            imageFactory.SetValue(HeightProperty, 16.0);
            imageFactory.SetValue(WidthProperty, 16.0);
            imageFactory.SetBinding(VisibilityProperty, cellTemplateBinding);

            cellTemplate.VisualTree = imageFactory;
            cellTemplate.Seal();
            return cellTemplate;
        }
    }
}
