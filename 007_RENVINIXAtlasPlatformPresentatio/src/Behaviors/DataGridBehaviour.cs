/*
 * Builds a DataGrid's columns from a bound sequence of IColumnDefinition objects and keeps them in
 * step with it. Setting Columns clears the grid and adds one read-only DataGridTemplateColumn per
 * definition. If the sequence raises collection changes, a per-grid handler then inserts, removes
 * or rebuilds columns. Each column gets header and cell styles that carry its definition, header,
 * cell and editing templates looked up by keys built from the header text, and a width bound
 * two-way to the definition. When a definition names a Property, each cell's DataContext is
 * rebound to that property of the row item, so cell templates see the value instead of the whole
 * row.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class DataGridBehaviour
    {
        #region Properties
        /// <summary>
        /// These suffixes are appended to the header text, and spaces are removed, to form resource
        /// keys; for example, the header "Unit Price" looks up "UnitPriceHeaderTemplate". They are
        /// mutable public statics, so a change affects only columns created afterwards.
        /// </summary>
        public static string HeaderTemplatePostFix = "HeaderTemplate";
        public static string CellTemplatePostFix = "CellTemplate";
        public static string CellEditingTemplatePostFix = "CellEditingTemplate";

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.RegisterAttached(
                "Columns",
                typeof(IEnumerable<IColumnDefinition>),
                typeof(DataGridBehaviour),
                new PropertyMetadata(null, OnColumnsChanged));

        /// <summary>
        /// Set directly on each generated column and, through style setters, on its cells and
        /// header, so each of them can find its definition.
        /// </summary>
        public static readonly DependencyProperty ColumnDefinitionProperty =
            DependencyProperty.RegisterAttached(
                "ColumnDefinition",
                typeof (IColumnDefinition),
                typeof (DataGridBehaviour),
                new PropertyMetadata(null));

        /// <summary>
        /// Set to true only by the cell style setter, when the definition has a Property; its
        /// change callback starts the DataContext rebinding.
        /// </summary>
        private static readonly DependencyProperty ReplaceDataContextProperty =
            DependencyProperty.RegisterAttached(
                "ReplaceDataContext",
                typeof(bool),
                typeof(DataGridBehaviour),
                new PropertyMetadata(false, OnReplaceDataContextChanged));

        /// <summary>
        /// Holds the grid's one collection-changed delegate, so it can be removed from the old
        /// collection when Columns is replaced.
        /// </summary>
        private static readonly DependencyProperty ColumnDefinitionCollectionChangedEventHandlerProperty =
            DependencyProperty.RegisterAttached(
                "ColumnDefinitionCollectionChangedEventHandler",
                typeof(NotifyCollectionChangedEventHandler),
                typeof(DataGridBehaviour),
                new PropertyMetadata(null));

        /// <summary>
        /// Read only when a column is created; changing it later does not affect columns that
        /// already exist.
        /// </summary>
        public static readonly DependencyProperty CanUserSortColumnsProperty =
            DependencyProperty.RegisterAttached("CanUserSortColumns", typeof(bool), typeof(DataGridBehaviour),
                new PropertyMetadata(false));
        #endregion
        
        #region Attached Dependency Properties Accessor Methods
        public static bool GetCanUserSortColumns(DependencyObject element)
        {
            return (bool)element.GetValue(CanUserSortColumnsProperty);
        }

        public static IColumnDefinition GetColumnDefinition(DependencyObject element)
        {
            return (IColumnDefinition) element.GetValue(ColumnDefinitionProperty);
        }

        public static IEnumerable<IColumnDefinition> GetColumns(DependencyObject element)
        {
            return (IEnumerable<IColumnDefinition>) element.GetValue(ColumnsProperty);
        }

        public static void SetCanUserSortColumns(DependencyObject element, bool value)
        {
            element.SetValue(CanUserSortColumnsProperty, value);
        }

        public static void SetColumnDefinition(DependencyObject element, IColumnDefinition value)
        {
            element.SetValue(ColumnDefinitionProperty, value);
        }

        public static void SetColumns(DependencyObject element, IEnumerable<IColumnDefinition> value)
        {
            element.SetValue(ColumnsProperty, value);
        }
        #endregion
        #region Private Methods
        private static void AddColumn(this DataGrid dataGrid, IColumnDefinition columnDefinition)
        {
            var faeColumn = CreateDataGridColumn(dataGrid, columnDefinition);
            dataGrid.Columns.Add(faeColumn);
        }

        /// <summary>
        /// A null header still works, because concatenation treats null as empty; a null header
        /// looks up the bare key "CellEditingTemplate".
        /// </summary>
        private static string CellEditingTemplateResourceKeyFromHeader(string header)
        {
            return (header + CellEditingTemplatePostFix).Replace(" ", "");
        }

        private static string CellTemplateResourceKeyFromHeader(string header)
        {
            return (header + CellTemplatePostFix).Replace(" ", "");
        }

        private static void ColumnsCollectionChanged(DataGrid dataGrid, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The definition's position in the current list gives its insertion index, so
                    // grid columns keep the collection's order. For example, inserting B into [A,
                    // C] gives [A, B, C]; IndexOf(B) is 1, and the new column goes at index 1.
                    List<IColumnDefinition> sortedColumns = GetColumns(dataGrid).ToList();
                    var newColumnDefinitions = e.NewItems.OfType<IColumnDefinition>();

                    foreach (var newColumnDefinition in newColumnDefinitions)
                    {
                        var newDataGridColumn = CreateDataGridColumn(dataGrid, newColumnDefinition);
                        dataGrid.Columns.Insert(sortedColumns.IndexOf(newColumnDefinition), newDataGridColumn);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:                    
                    // Columns are matched by their attached definition. ToList takes a snapshot
                    // first, so the grid's Columns collection is not changed while it is being
                    // enumerated.
                    dataGrid.Columns.Where(c => e.OldItems.Contains(GetColumnDefinition(c))).ToList().
                        ForEach(c => dataGrid.Columns.Remove(c));
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    // These actions rebuild the grid from the whole current list.
                    dataGrid.Columns.Clear();
                    // Columns may have been set to null; the grid then stays empty after the
                    // Clear.
                    var currentColumns = GetColumns(dataGrid);
                    if (currentColumns != null)
                    {
                        foreach (var newColumn in currentColumns.ToList())
                        {
                            dataGrid.AddColumn(newColumn);
                        }
                    }
                    break;
                default:
                    // Any action value outside the five handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static Style CreateCellStyle(DataGrid dataGrid, IColumnDefinition columnDefinition)
        {
            // The style is left unsealed so the setter below can still be added, and it is sealed
            // afterwards. It is based on the grid's CellStyle, or on the default DataGridCell
            // style when that is null.
            var style = CreateStyle<DataGridCell>(dataGrid, columnDefinition, dataGrid.CellStyle, false);

            // With an empty or whitespace Property, cells keep the whole row item as their
            // DataContext.
            if (!string.IsNullOrWhiteSpace(columnDefinition.Property))
            {
                style.Setters.Add(new Setter(ReplaceDataContextProperty, true));
            }

            style.Seal();

            return style;
        }

        private static DataGridTemplateColumn CreateDataGridColumn(DataGrid dataGrid, IColumnDefinition columnDefinition)
        {   
            Style cellStyle = CreateCellStyle(dataGrid, columnDefinition);
            Style columnHeaderStyle = CreateStyle<DataGridColumnHeader>(dataGrid, columnDefinition, null);
            
            // Sorting falls back to the header only when Property is null; an empty Property is
            // used as it is.
            DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
            {
                IsReadOnly      = true,
                CanUserSort     = GetCanUserSortColumns(dataGrid),
                SortMemberPath  = columnDefinition.Property ?? columnDefinition.Header,
                CanUserReorder  = false,
                Header          = columnDefinition.Header,
                HeaderStyle     = columnHeaderStyle,
                CellStyle       = cellStyle
            };

            // Two-way, so resizing a column by hand writes the new width back into the definition,
            // and a width set on the definition resizes the column.
            BindingOperations.SetBinding(dataGridTemplateColumn, DataGridTemplateColumn.WidthProperty, new Binding
            {
                Path = new PropertyPath("Width"),
                Source = columnDefinition,
                Mode = BindingMode.TwoWay,
            });

            // TryFindResource searches from the grid up through resources and returns null for a
            // missing key, so the column keeps its default template. The same rule applies to the
            // cell and editing templates below.
            if (dataGrid.TryFindResource((HeaderTemplateResourceKeyFromHeader(columnDefinition.Header) ?? "").ToString()) is DataTemplate headerTemplate)
            {
                headerTemplate.Seal();
                dataGridTemplateColumn.HeaderTemplate = headerTemplate;
            }
            
            if (dataGrid.TryFindResource((CellTemplateResourceKeyFromHeader(columnDefinition.Header) ?? "").ToString()) is DataTemplate cellTemplate)
            {
                cellTemplate.Seal();
                dataGridTemplateColumn.CellTemplate = cellTemplate;
            }

            if (dataGrid.TryFindResource((CellEditingTemplateResourceKeyFromHeader(columnDefinition.Header) ?? "").ToString()) is DataTemplate cellEditingTemplate)
            {
                cellEditingTemplate.Seal();
                dataGridTemplateColumn.CellEditingTemplate = cellEditingTemplate;
            }
                
            // The Remove branch and ReplaceDataContext find the definition through this attached
            // value.
            SetColumnDefinition(dataGridTemplateColumn, columnDefinition);
            return dataGridTemplateColumn;
        }

        private static Style CreateStyle<T>(FrameworkElement element, IColumnDefinition columnDefinition, Style baseStyle = null, bool seal = true) where T : FrameworkElement
        {
            // When no base style is passed, the implicit style keyed by the type is used.
            // FindResource throws if no such style exists.
            Style style = new Style(typeof(T), baseStyle ?? (Style)element.FindResource(typeof(T)));

            style.Setters.Add(new Setter(ColumnDefinitionProperty, columnDefinition));

            if (seal)
            {
                style.Seal();
            }

            return style;
        }

        private static NotifyCollectionChangedEventHandler GetColumnDefinitionCollectionChangedEventHandler(DependencyObject element)
        {
            return (NotifyCollectionChangedEventHandler) element.GetValue(ColumnDefinitionCollectionChangedEventHandlerProperty);
        }

        private static bool GetReplaceDataContext(DependencyObject element)
        {
            return (bool) element.GetValue(ReplaceDataContextProperty);
        }

        private static string HeaderTemplateResourceKeyFromHeader(string header)
        {
            return (header + HeaderTemplatePostFix).Replace(" ", "");
        }

        /// <summary>
        /// Runs each time Columns is replaced. It unsubscribes the shared handler from the old
        /// collection before subscribing it to the new one, so a grid never listens to two
        /// collections. A null new value leaves the grid with no columns.
        /// </summary>
        private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = (DataGrid) d;

            dataGrid.Columns.Clear();

            var handler = GetColumnDefinitionCollectionChangedEventHandler(dataGrid);
            if (handler == null)
            {
                // Captures the grid and ignores the sender, so one delegate serves whatever
                // collection is current.
                handler = (s, args) => ColumnsCollectionChanged(dataGrid, args);

                SetColumnDefinitionCollectionChangedEventHandler(dataGrid, handler);
            }

            if (e.OldValue is INotifyCollectionChanged oldObservableCollection)
            {
                oldObservableCollection.CollectionChanged -= handler;
            }

            if (e.NewValue is IEnumerable<IColumnDefinition> newColumnDefinitions)
            {
                // The sequence is copied once, so it is enumerated a single time.
                List<IColumnDefinition> definitions = newColumnDefinitions.ToList();
                var numberOfColumnDefinitions = definitions.Count;

                for (var index = 0; index < numberOfColumnDefinitions; index++)
                {
                    dataGrid.AddColumn(definitions[index]);
                }
            }

            if (e.NewValue is INotifyCollectionChanged observableCollection)
            {
                observableCollection.CollectionChanged += handler;
            }
        }

        /// <summary>
        /// Runs when the cell style's setter applies. If the cell is already loaded, the rebinding
        /// happens at once; otherwise it waits for the Loaded event.
        /// </summary>
        private static void OnReplaceDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGridCell = (DataGridCell) d;

            dataGridCell.Loaded += ReplaceDataContext;
            if (dataGridCell.IsLoaded)
            {
                ReplaceDataContext(dataGridCell, EventArgs.Empty);
            }
        }

        private static void ReplaceDataContext(object sender, EventArgs e)
        {
            var dataGridCell = (DataGridCell) sender;
            // Unsubscribing first means each subscription rebinds the cell once.
            dataGridCell.Loaded -= ReplaceDataContext;

            var columnDefinition = GetColumnDefinition(dataGridCell.Column);

            // A binding on DataContext resolves against the inherited DataContext, which is the
            // row item. For example, Property "Price" makes the cell's DataContext that row's
            // Price value, and it follows one-way changes.
            var binding = new Binding(columnDefinition.Property)
            {
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(dataGridCell, FrameworkElement.DataContextProperty, binding);
        }

        private static void SetColumnDefinitionCollectionChangedEventHandler(DependencyObject element, NotifyCollectionChangedEventHandler value)
        {
            element.SetValue(ColumnDefinitionCollectionChangedEventHandlerProperty, value);
        }

        private static void SetReplaceDataContext(DependencyObject element, bool value)
        {
            element.SetValue(ReplaceDataContextProperty, value);
        }
        #endregion
    }
}
