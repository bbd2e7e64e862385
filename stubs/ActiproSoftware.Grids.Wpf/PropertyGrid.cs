// Stands in for the ActiproSoftware.Windows.Controls.Grids namespace (WPF control suite, property grid part): plain stand-in.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Grids.Models;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ActiproSoftware.Windows.Data.Filtering;

namespace ActiproSoftware.Windows.Controls.Grids
{
    /// <summary>
    /// Shows the properties of <see cref="DataObject"/> (or of all <see cref="DataObjects"/>,
    /// merged) in categories, with a name and a value column. The models come from
    /// <see cref="DataFactory"/>, pass <see cref="DataFilter"/>, are ordered by
    /// <see cref="SortComparer"/> and get their editors from <see cref="PropertyEditors"/>.
    /// </summary>
    public class PropertyGrid : TreeListView
    {
        public static readonly DependencyProperty DataObjectProperty =
            DependencyProperty.Register("DataObject", typeof(object), typeof(PropertyGrid), new FrameworkPropertyMetadata(null, OnModelsChanged));

        public static readonly DependencyProperty DataObjectsProperty =
            DependencyProperty.Register("DataObjects", typeof(IEnumerable), typeof(PropertyGrid), new FrameworkPropertyMetadata(null, OnModelsChanged));

        public static readonly DependencyProperty DataFactoryProperty =
            DependencyProperty.Register("DataFactory", typeof(IDataFactory), typeof(PropertyGrid), new FrameworkPropertyMetadata(null, OnModelsChanged));

        public static readonly DependencyProperty DataFilterProperty =
            DependencyProperty.Register("DataFilter", typeof(IDataFilter), typeof(PropertyGrid), new FrameworkPropertyMetadata(null, OnModelsChanged));

        public static readonly DependencyProperty SortComparerProperty =
            DependencyProperty.Register("SortComparer", typeof(IComparer<IDataModel>), typeof(PropertyGrid), new FrameworkPropertyMetadata(null, OnModelsChanged));

        public static readonly DependencyProperty NameTemplateSelectorProperty =
            DependencyProperty.Register("NameTemplateSelector", typeof(DataTemplateSelector), typeof(PropertyGrid), new FrameworkPropertyMetadata(null, OnTemplatesChanged));

        public static readonly DependencyProperty ValueTemplateSelectorProperty =
            DependencyProperty.Register("ValueTemplateSelector", typeof(DataTemplateSelector), typeof(PropertyGrid), new FrameworkPropertyMetadata(null, OnTemplatesChanged));

        private static readonly IDataFactory DefaultDataFactory = new TypeDescriptorFactory();
        private static readonly IComparer<IDataModel> DefaultSortComparer = new DataModelSortComparer();
        private static readonly DataTemplateSelector DefaultNameTemplateSelector = new PropertyGridNameTemplateSelector();
        private static readonly DataTemplateSelector DefaultValueTemplateSelector = new PropertyGridValueTemplateSelector();

        private readonly TreeListViewColumn nameColumn = new TreeListViewColumn { Header = "Name" };
        private readonly TreeListViewColumn valueColumn = new TreeListViewColumn { Header = "Value" };

        public PropertyGrid()
        {
            this.PropertyEditors = new PropertyEditorCollection();
            this.PropertyEditors.CollectionChanged += (sender, e) => this.RefreshModels();
            this.Columns.Add(this.nameColumn);
            this.Columns.Add(this.valueColumn);
            this.ItemAdapter = new DataModelItemAdapter();
            this.ItemContainerStyleSelector = new PropertyGridItemStyleSelector();
        }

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

        public IDataFactory DataFactory
        {
            get { return (IDataFactory)this.GetValue(DataFactoryProperty); }
            set { this.SetValue(DataFactoryProperty, value); }
        }

        public IDataFilter DataFilter
        {
            get { return (IDataFilter)this.GetValue(DataFilterProperty); }
            set { this.SetValue(DataFilterProperty, value); }
        }

        public IComparer<IDataModel> SortComparer
        {
            get { return (IComparer<IDataModel>)this.GetValue(SortComparerProperty); }
            set { this.SetValue(SortComparerProperty, value); }
        }

        public DataTemplateSelector NameTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(NameTemplateSelectorProperty); }
            set { this.SetValue(NameTemplateSelectorProperty, value); }
        }

        public DataTemplateSelector ValueTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(ValueTemplateSelectorProperty); }
            set { this.SetValue(ValueTemplateSelectorProperty, value); }
        }

        public PropertyEditorCollection PropertyEditors { get; }

        /// <summary>
        /// Makes the models again from the data objects.
        /// </summary>
        public void RefreshModels()
        {
            var objects = this.DataObjects?.Cast<object>().Where(o => o != null).ToList();
            if (objects == null || objects.Count == 0)
            {
                objects = this.DataObject == null ? new List<object>() : new List<object> { this.DataObject };
            }

            var models = (this.DataFactory ?? DefaultDataFactory).GetDataModels(new DataFactoryRequest(objects));
            var root = new CategoryModel(null, this.Arrange(models));
            var old = this.RootItem as IDataModel;
            this.RootItem = root;
            DisposeModels(old);
        }

        protected override TreeListBoxItem CreateContainer()
        {
            return new PropertyGridItem();
        }

        protected override UIElement CreateRow(object item)
        {
            if (item is ICategoryModel category)
            {
                var header = new TextBlock { Text = category.DisplayName, FontWeight = FontWeights.Bold, Margin = new Thickness(2) };
                Grid.SetColumnSpan(header, this.Columns.Count);
                var row = (Grid)base.CreateRow(item);
                row.Children.Clear();
                row.Children.Add(header);
                return row;
            }

            return base.CreateRow(item);
        }

        protected override UIElement CreateCell(TreeListViewColumn column, object item)
        {
            if (column == this.nameColumn || column == this.valueColumn)
            {
                var selector = column == this.nameColumn
                    ? this.NameTemplateSelector ?? DefaultNameTemplateSelector
                    : this.ValueTemplateSelector ?? DefaultValueTemplateSelector;
                return new ContentPresenter { Content = item, ContentTemplate = column.CellTemplate, ContentTemplateSelector = column.CellTemplate == null ? selector : null };
            }

            return base.CreateCell(column, item);
        }

        /// <summary>
        /// Offers to reset the value and to copy it as text.
        /// </summary>
        protected override ContextMenu CreateDefaultItemMenu(object item)
        {
            var menu = base.CreateDefaultItemMenu(item);
            if (item is IPropertyModel property)
            {
                var reset = new MenuItem { Header = "Reset", IsEnabled = property.CanResetValue && !property.IsValueReadOnly };
                reset.Click += (sender, e) => property.ResetValue();
                menu.Items.Add(reset);

                var copy = new MenuItem { Header = "Copy Value" };
                copy.Click += (sender, e) => Clipboard.SetText(property.ValueAsString ?? string.Empty);
                menu.Items.Add(copy);
            }

            return menu;
        }

        private static void OnModelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyGrid)d).RefreshModels();
        }

        private static void OnTemplatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyGrid)d).Items.Refresh();
        }

        private static void DisposeModels(IDataModel model)
        {
            if (model == null)
            {
                return;
            }

            foreach (var child in model.Children)
            {
                DisposeModels(child);
            }

            (model as System.IDisposable)?.Dispose();
        }

        private List<IDataModel> Arrange(IEnumerable<IDataModel> models)
        {
            var filter = this.DataFilter;
            var comparer = this.SortComparer ?? DefaultSortComparer;
            var result = new List<IDataModel>();

            foreach (var model in models ?? Enumerable.Empty<IDataModel>())
            {
                var verdict = filter?.Filter(model, this) ?? DataFilterResult.AllowAll;
                if (verdict == DataFilterResult.DenyAll)
                {
                    DisposeModels(model);
                    continue;
                }

                if (verdict != DataFilterResult.AllowAll && model.Children.Count > 0)
                {
                    var children = this.Arrange(model.Children);
                    model.Children.Clear();
                    foreach (var child in children)
                    {
                        model.Children.Add(child);
                    }
                }
                else if (model.Children.Count > 0)
                {
                    var children = model.Children.ToList();
                    children.Sort(comparer);
                    model.Children.Clear();
                    foreach (var child in children)
                    {
                        model.Children.Add(child);
                    }
                }

                if (model is IPropertyModel property)
                {
                    var editor = this.PropertyEditors.FirstOrDefault(e => e.Matches(property.Name, property.ValueType));
                    if (editor != null)
                    {
                        property.ValuePropertyEditor = editor;
                    }
                }

                // A denied category still shows the children that passed.
                if (verdict == DataFilterResult.Deny && !(model is ICategoryModel && model.Children.Count > 0))
                {
                    DisposeModels(model);
                    continue;
                }

                result.Add(model);
            }

            result.Sort(comparer);
            return result;
        }

        private sealed class DataModelItemAdapter : TreeListBoxItemAdapter
        {
            public DataModelItemAdapter()
            {
                this.IsExpandedPath = nameof(IDataModel.IsExpanded);
            }

            public override IEnumerable GetChildren(TreeListBox ownerControl, object item)
            {
                return (item as IDataModel)?.Children;
            }

            public override bool GetIsExpanded(TreeListBox ownerControl, object item)
            {
                return (item as IDataModel)?.IsExpanded == true;
            }

            public override void SetIsExpanded(TreeListBox ownerControl, object item, bool value)
            {
                if (item is IDataModel model)
                {
                    model.IsExpanded = value;
                }
            }

            public override bool GetIsSelectable(TreeListBox ownerControl, object item)
            {
                return item is IPropertyModel;
            }
        }
    }

    /// <summary>
    /// The container of one entry of a property grid.
    /// </summary>
    public class PropertyGridItem : TreeListBoxItem
    {
    }
}
