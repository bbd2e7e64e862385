// Stands in for the ActiproSoftware.Windows.Controls.Grids.Models namespace (WPF control suite, property grid part): plain stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ActiproSoftware.Windows.Controls.Grids.Models
{
    /// <summary>
    /// Base of property grid entries, with change notification.
    /// </summary>
    public abstract class DataModelBase : IDataModel
    {
        private bool isExpanded;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string Name { get; protected set; }

        public virtual string DisplayName { get; protected set; }

        public virtual string Description { get; protected set; }

        public IList<IDataModel> Children { get; } = new List<IDataModel>();

        public bool IsExpanded
        {
            get => this.isExpanded;
            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    this.NotifyPropertyChanged(nameof(this.IsExpanded));
                }
            }
        }

        public override string ToString()
        {
            return this.DisplayName ?? this.Name ?? base.ToString();
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// A category holding properties; expanded at first.
    /// </summary>
    public class CategoryModel : DataModelBase, ICategoryModel
    {
        public CategoryModel(string name, IEnumerable<IDataModel> children)
        {
            this.Name = name;
            this.DisplayName = name;
            this.IsExpanded = true;
            foreach (var child in children ?? Enumerable.Empty<IDataModel>())
            {
                this.Children.Add(child);
            }
        }
    }

    /// <summary>
    /// Base of property models: the value as text, standard values and read-only state go
    /// through the property's converter; the value template comes from the property's editor.
    /// </summary>
    public abstract class PropertyModelBase : DataModelBase, IPropertyModel
    {
        private PropertyEditor valuePropertyEditor;

        public abstract object Target { get; }

        public abstract object Value { get; set; }

        public abstract Type ValueType { get; }

        public virtual string Category => null;

        public virtual TypeConverter Converter => this.ValueType == null ? null : TypeDescriptor.GetConverter(this.ValueType);

        public virtual string ValueAsString
        {
            get => this.ConvertToString(this.Value);
            set => this.Value = this.ConvertFromString(value);
        }

        public virtual bool HasStandardValues => this.Converter?.GetStandardValuesSupported() == true;

        public IEnumerable StandardValues => this.StandardValuesCore;

        public IEnumerable<string> StandardValuesAsStrings => this.StandardValues?.Cast<object>().Select(this.ConvertToString).ToList();

        public virtual bool IsReadOnly => this.Target == null || this.IsValueReadOnly;

        public bool IsValueReadOnly => this.IsValueReadOnlyCore;

        public virtual bool IsModified => false;

        public virtual bool CanResetValue => false;

        public PropertyEditor ValuePropertyEditor
        {
            get => this.valuePropertyEditor;
            set
            {
                if (this.valuePropertyEditor != value)
                {
                    this.valuePropertyEditor = value;
                    this.NotifyPropertyChanged(nameof(this.ValuePropertyEditor));
                }
            }
        }

        public DataTemplate ValueTemplate => this.ValueTemplateCore;

        public object ValueTemplateKey => this.ValueTemplateKeyCore;

        public DefaultValueTemplateKind ValueTemplateKind => this.ValueTemplateKindCore;

        public DataTemplateSelector ValueTemplateSelector => this.ValueTemplateSelectorCore;

        protected virtual IEnumerable StandardValuesCore => this.HasStandardValues ? this.Converter.GetStandardValues() : null;

        protected virtual bool IsValueReadOnlyCore => false;

        protected virtual DataTemplate ValueTemplateCore => this.ValuePropertyEditor?.ValueTemplate;

        protected virtual object ValueTemplateKeyCore => this.ValuePropertyEditor?.ValueTemplateKey;

        protected virtual DefaultValueTemplateKind ValueTemplateKindCore => this.ValuePropertyEditor?.ValueTemplateKind ?? DefaultValueTemplateKind.None;

        protected virtual DataTemplateSelector ValueTemplateSelectorCore => this.ValuePropertyEditor?.ValueTemplateSelector;

        public virtual void ResetValue()
        {
        }

        protected string ConvertToString(object value)
        {
            if (value == null)
            {
                return null;
            }

            var converter = this.Converter;
            return converter != null && converter.CanConvertTo(typeof(string))
                ? converter.ConvertToString(null, CultureInfo.CurrentCulture, value)
                : value.ToString();
        }

        protected object ConvertFromString(string text)
        {
            if (this.ValueType == typeof(string))
            {
                return text;
            }

            var converter = this.Converter;
            if (converter == null || !converter.CanConvertFrom(typeof(string)))
            {
                throw new NotSupportedException($"A {this.ValueType?.Name} value cannot be read from text.");
            }

            return converter.ConvertFromString(null, CultureInfo.CurrentCulture, text);
        }
    }
}
