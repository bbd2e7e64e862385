// Stands in for the ActiproSoftware.Windows.Controls.Grids namespace (WPF control suite, tree list part): plain stand-in.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Grids
{
    /// <summary>
    /// A column of a tree list view: each row shows the item once per column, through the
    /// column's cell template.
    /// </summary>
    public class TreeListViewColumn
    {
        public object Header { get; set; }

        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);

        public double MinWidth { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public DataTemplateSelector CellTemplateSelector { get; set; }

        public Thickness CellBorderThickness { get; set; }

        public Thickness CellPadding { get; set; }
    }

    /// <summary>
    /// A tree list box whose rows are split into <see cref="Columns"/>. Columns of fixed or
    /// automatic width line up across rows.
    /// </summary>
    public class TreeListView : TreeListBox
    {
        public TreeListView()
        {
            this.Columns = new ObservableCollection<TreeListViewColumn>();
            this.Columns.CollectionChanged += (sender, e) => this.Items.Refresh();
            Grid.SetIsSharedSizeScope(this, true);
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        }

        public ObservableCollection<TreeListViewColumn> Columns { get; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is TreeListBoxItem container && !ReferenceEquals(container, item) && this.Columns.Count > 0)
            {
                container.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                container.ContentTemplate = null;
                container.ContentTemplateSelector = null;
                container.Content = this.CreateRow(item);
            }
        }

        /// <summary>
        /// Builds the row of an item: one cell per column.
        /// </summary>
        protected virtual UIElement CreateRow(object item)
        {
            var row = new Grid();
            for (var index = 0; index < this.Columns.Count; index++)
            {
                var column = this.Columns[index];
                row.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = column.Width,
                    MinWidth = column.MinWidth,
                    SharedSizeGroup = column.Width.IsStar ? null : "TreeListViewColumn" + index,
                });

                var cell = new Border
                {
                    BorderThickness = column.CellBorderThickness,
                    BorderBrush = SystemColors.ControlLightBrush,
                    Padding = column.CellPadding,
                    Child = this.CreateCell(column, item),
                };
                Grid.SetColumn(cell, index);
                row.Children.Add(cell);
            }

            return row;
        }

        /// <summary>
        /// Builds the content of one cell.
        /// </summary>
        protected virtual UIElement CreateCell(TreeListViewColumn column, object item)
        {
            return new ContentPresenter
            {
                Content = item,
                ContentTemplate = column.CellTemplate,
                ContentTemplateSelector = column.CellTemplateSelector,
            };
        }
    }
}
