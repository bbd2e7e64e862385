// Stands in for the ActiproSoftware.Windows.Controls.Grids namespace (WPF control suite, property grid part): plain stand-in.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ActiproSoftware.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Grids
{
    /// <summary>
    /// Gives every property grid entry the default item style.
    /// </summary>
    public class PropertyGridItemStyleSelector : StyleSelector
    {
        private static readonly Style DefaultStyle = CreateDefaultStyle();

        public override Style SelectStyle(object item, DependencyObject container)
        {
            return item is IDataModel ? DefaultStyle : base.SelectStyle(item, container);
        }

        private static Style CreateDefaultStyle()
        {
            var style = new Style(typeof(PropertyGridItem));
            style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            style.Seal();
            return style;
        }
    }

    /// <summary>
    /// Shows the display name of an entry, with its description as tool tip.
    /// </summary>
    public class PropertyGridNameTemplateSelector : DataTemplateSelector
    {
        private static readonly DataTemplate NameTemplate = CreateNameTemplate();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is IDataModel ? NameTemplate : base.SelectTemplate(item, container);
        }

        private static DataTemplate CreateNameTemplate()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(IDataModel.DisplayName)));
            text.SetBinding(FrameworkElement.ToolTipProperty, new Binding(nameof(IDataModel.Description)));
            text.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            var template = new DataTemplate { VisualTree = text };
            template.Seal();
            return template;
        }
    }

    /// <summary>
    /// Picks the value template of a property: the editor's template, template key or selector,
    /// else a built-in template of the editor's kind, else one that fits the property.
    /// </summary>
    public class PropertyGridValueTemplateSelector : DataTemplateSelector
    {
        private static readonly Dictionary<DefaultValueTemplateKind, DataTemplate> DefaultTemplates = new Dictionary<DefaultValueTemplateKind, DataTemplate>();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is not IPropertyModel model)
            {
                return base.SelectTemplate(item, container);
            }

            if (model.ValueTemplate != null)
            {
                return model.ValueTemplate;
            }

            if (model.ValueTemplateKey != null)
            {
                var found = (container as FrameworkElement)?.TryFindResource(model.ValueTemplateKey) as DataTemplate
                    ?? Application.Current?.TryFindResource(model.ValueTemplateKey) as DataTemplate;
                if (found != null)
                {
                    return found;
                }
            }

            var selected = model.ValueTemplateSelector?.SelectTemplate(item, container);
            if (selected != null)
            {
                return selected;
            }

            var grid = container?.GetAncestor(typeof(PropertyGrid)) as PropertyGrid;
            var kind = model.ValueTemplateKind != DefaultValueTemplateKind.None ? model.ValueTemplateKind : ChooseKind(model);
            return this.GetDefaultTemplate(grid, kind);
        }

        /// <summary>
        /// The built-in template of a kind; a grid resource keyed by the kind replaces it.
        /// </summary>
        protected DataTemplate GetDefaultTemplate(PropertyGrid grid, DefaultValueTemplateKind kind)
        {
            if (grid?.TryFindResource(kind) is DataTemplate themed)
            {
                return themed;
            }

            lock (DefaultTemplates)
            {
                if (!DefaultTemplates.TryGetValue(kind, out var template))
                {
                    template = CreateTemplate(kind);
                    DefaultTemplates[kind] = template;
                }

                return template;
            }
        }

        private static DefaultValueTemplateKind ChooseKind(IPropertyModel model)
        {
            if (model.IsValueReadOnly)
            {
                return DefaultValueTemplateKind.ReadOnlyString;
            }

            if (model.ValueType == typeof(bool) || model.ValueType == typeof(bool?))
            {
                return DefaultValueTemplateKind.Boolean;
            }

            return model.HasStandardValues ? DefaultValueTemplateKind.Combo : DefaultValueTemplateKind.String;
        }

        private static DataTemplate CreateTemplate(DefaultValueTemplateKind kind)
        {
            FrameworkElementFactory root;
            switch (kind)
            {
                case DefaultValueTemplateKind.ReadOnlyString:
                    root = new FrameworkElementFactory(typeof(TextBlock));
                    root.SetBinding(TextBlock.TextProperty, new Binding(nameof(IPropertyModel.ValueAsString)) { Mode = BindingMode.OneWay });
                    break;

                case DefaultValueTemplateKind.Boolean:
                    root = new FrameworkElementFactory(typeof(CheckBox));
                    root.SetBinding(ToggleButtonIsChecked, new Binding(nameof(IPropertyModel.Value)));
                    break;

                case DefaultValueTemplateKind.Combo:
                case DefaultValueTemplateKind.Enum:
                    root = new FrameworkElementFactory(typeof(ComboBox));
                    root.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IPropertyModel.StandardValues)) { Mode = BindingMode.OneWay });
                    root.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(nameof(IPropertyModel.Value)));
                    break;

                case DefaultValueTemplateKind.EditableCombo:
                    root = new FrameworkElementFactory(typeof(ComboBox));
                    root.SetValue(ComboBox.IsEditableProperty, true);
                    root.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IPropertyModel.StandardValuesAsStrings)) { Mode = BindingMode.OneWay });
                    root.SetBinding(ComboBox.TextProperty, new Binding(nameof(IPropertyModel.ValueAsString)) { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                    break;

                case DefaultValueTemplateKind.ExtendedString:
                    root = new FrameworkElementFactory(typeof(DockPanel));
                    var button = new FrameworkElementFactory(typeof(Button));
                    button.SetValue(DockPanel.DockProperty, Dock.Right);
                    button.SetValue(ContentControl.ContentProperty, "...");
                    button.SetBinding(Button.CommandProperty, new Binding(nameof(IPropertyModel.ValuePropertyEditor) + "." + nameof(ExtendedStringPropertyEditor.ButtonCommand)));
                    button.SetBinding(Button.CommandParameterProperty, new Binding());
                    root.AppendChild(button);
                    root.AppendChild(CreateTextBox());
                    break;

                default:
                    root = CreateTextBox();
                    break;
            }

            var template = new DataTemplate { VisualTree = root };
            template.Seal();
            return template;
        }

        private static DependencyProperty ToggleButtonIsChecked => System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;

        private static FrameworkElementFactory CreateTextBox()
        {
            var text = new FrameworkElementFactory(typeof(TextBox));
            text.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(IPropertyModel.ValueAsString)) { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            text.SetBinding(TextBox.IsReadOnlyProperty, new Binding(nameof(IPropertyModel.IsValueReadOnly)) { Mode = BindingMode.OneWay });
            return text;
        }
    }
}
