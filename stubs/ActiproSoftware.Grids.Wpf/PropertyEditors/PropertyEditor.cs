// Stands in for the ActiproSoftware.Windows.Controls.Grids.PropertyEditors namespace (WPF control suite, property grid part): plain stand-in.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyEditors
{
    /// <summary>
    /// The built-in value templates of the property grid.
    /// </summary>
    public enum DefaultValueTemplateKind
    {
        /// <summary>Chosen from the property: read-only text, check box, combo box or text box.</summary>
        None,
        String,
        ReadOnlyString,
        Boolean,
        Combo,
        EditableCombo,
        Enum,
        Color,
        Brush,
        DateTime,
        Integer,
        Double,

        /// <summary>A text box with a button that runs the editor's ButtonCommand.</summary>
        ExtendedString,

        /// <summary>A free text box, read through the property's converter.</summary>
        Text,
    }

    /// <summary>
    /// Says how the value of a property is shown and edited. An editor applies to the properties
    /// that name it in an EditorAttribute, or, in a grid's PropertyEditors, to those matching its
    /// PropertyName or PropertyType.
    /// </summary>
    public class PropertyEditor : DependencyObject
    {
        public string PropertyName { get; set; }

        public Type PropertyType { get; set; }

        public DataTemplate ValueTemplate { get; set; }

        public object ValueTemplateKey { get; set; }

        public DefaultValueTemplateKind ValueTemplateKind { get; set; }

        public DataTemplateSelector ValueTemplateSelector { get; set; }

        /// <summary>
        /// Whether this editor applies to a property of that name and type.
        /// </summary>
        public virtual bool Matches(string propertyName, Type propertyType)
        {
            if (this.PropertyName == null && this.PropertyType == null)
            {
                return false;
            }

            return (this.PropertyName == null || this.PropertyName == propertyName)
                && (this.PropertyType == null || this.PropertyType == propertyType);
        }
    }

    /// <summary>
    /// A text editor with a button beside it that runs <see cref="ButtonCommand"/> with the
    /// property model.
    /// </summary>
    public class ExtendedStringPropertyEditor : PropertyEditor
    {
        public ExtendedStringPropertyEditor()
        {
            this.ValueTemplateKind = DefaultValueTemplateKind.ExtendedString;
        }

        public ICommand ButtonCommand { get; set; }
    }

    /// <summary>
    /// The editors of a property grid.
    /// </summary>
    public class PropertyEditorCollection : ObservableCollection<PropertyEditor>
    {
    }
}
