// Stands in for the ActiproSoftware.Windows.Controls.Grids.PropertyData namespace (WPF control suite, property grid part): plain stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ActiproSoftware.Windows.Controls.Grids.Models;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyData
{
    /// <summary>
    /// A property of one target, read and written through its property descriptor. Value
    /// changes of the target are passed on as changes of Value.
    /// </summary>
    public class PropertyDescriptorPropertyModel : PropertyModelBase, IDisposable
    {
        private readonly object target;

        public PropertyDescriptorPropertyModel(object target, PropertyDescriptor propertyDescriptor)
        {
            this.target = target;
            this.PropertyDescriptor = propertyDescriptor ?? throw new ArgumentNullException(nameof(propertyDescriptor));
            this.Name = propertyDescriptor.Name;
            this.DisplayName = propertyDescriptor.DisplayName;
            this.Description = propertyDescriptor.Description;
            this.ValuePropertyEditor = propertyDescriptor.GetEditor(typeof(PropertyEditor)) as PropertyEditor;

            if (target != null)
            {
                propertyDescriptor.AddValueChanged(target, this.OnTargetValueChanged);
            }
        }

        public PropertyDescriptor PropertyDescriptor { get; }

        public override object Target => this.target;

        public override string Category => this.PropertyDescriptor.Category;

        public override Type ValueType => this.PropertyDescriptor.PropertyType;

        public override TypeConverter Converter => this.PropertyDescriptor.Converter;

        public override object Value
        {
            get => this.target == null ? null : this.PropertyDescriptor.GetValue(this.target);
            set
            {
                if (this.target != null && !Equals(this.Value, value))
                {
                    this.PropertyDescriptor.SetValue(this.target, value);
                }
            }
        }

        public override bool IsModified => this.target != null && this.PropertyDescriptor.ShouldSerializeValue(this.target);

        public override bool CanResetValue => this.target != null && this.PropertyDescriptor.CanResetValue(this.target);

        protected override bool IsValueReadOnlyCore => this.PropertyDescriptor.IsReadOnly;

        public override void ResetValue()
        {
            if (this.CanResetValue)
            {
                this.PropertyDescriptor.ResetValue(this.target);
            }
        }

        /// <summary>
        /// Stops following the target's value changes.
        /// </summary>
        public void Dispose()
        {
            if (this.target != null)
            {
                this.PropertyDescriptor.RemoveValueChanged(this.target, this.OnTargetValueChanged);
            }
        }

        private void OnTargetValueChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(nameof(this.Value));
            this.NotifyPropertyChanged(nameof(this.ValueAsString));
        }
    }

    /// <summary>
    /// One property of several targets shown as one: the value shows when all agree, and a new
    /// value is written to all.
    /// </summary>
    public class MergedPropertyModel : PropertyModelBase, IDisposable
    {
        public MergedPropertyModel(IList<IPropertyModel> propertyModels)
        {
            this.PropertyModels = (propertyModels ?? new List<IPropertyModel>()).ToList().AsReadOnly();
            var first = this.PropertyModels.FirstOrDefault();
            this.Name = first?.Name;
            this.DisplayName = first?.DisplayName;
            this.Description = first?.Description;

            var editors = this.PropertyModels.Select(model => model.ValuePropertyEditor).ToList();
            if (editors.Count > 0 && editors.All(editor => editor != null && editor.GetType() == editors[0].GetType()))
            {
                this.ValuePropertyEditor = editors[0];
            }

            foreach (var model in this.PropertyModels)
            {
                model.PropertyChanged += this.OnModelPropertyChanged;
            }
        }

        public IList<IPropertyModel> PropertyModels { get; }

        /// <summary>
        /// The targets, one per merged property.
        /// </summary>
        public override object Target => this.PropertyModels.Select(model => model.Target).ToArray();

        /// <summary>
        /// The values, one per merged property.
        /// </summary>
        public IList<object> Values => this.PropertyModels.Select(model => model.Value).ToList();

        public override string Category => this.PropertyModels.FirstOrDefault()?.Category;

        public override Type ValueType => this.PropertyModels.FirstOrDefault()?.ValueType;

        public override TypeConverter Converter => this.PropertyModels.FirstOrDefault()?.Converter;

        public override object Value
        {
            get
            {
                var values = this.Values;
                return values.Count > 0 && values.All(value => Equals(value, values[0])) ? values[0] : null;
            }
            set
            {
                foreach (var model in this.PropertyModels)
                {
                    model.Value = value;
                }
            }
        }

        public override bool HasStandardValues => this.PropertyModels.Count > 0 && this.PropertyModels.All(model => model.HasStandardValues);

        public override bool IsModified => this.PropertyModels.Any(model => model.IsModified);

        public override bool CanResetValue => this.PropertyModels.Any(model => model.CanResetValue);

        protected override IEnumerable StandardValuesCore => this.HasStandardValues ? this.PropertyModels[0].StandardValues : null;

        protected override bool IsValueReadOnlyCore => this.PropertyModels.Any(model => model.IsValueReadOnly);

        public override void ResetValue()
        {
            foreach (var model in this.PropertyModels.Where(model => model.CanResetValue))
            {
                model.ResetValue();
            }
        }

        /// <summary>
        /// Stops following the merged properties, and disposes them.
        /// </summary>
        public void Dispose()
        {
            foreach (var model in this.PropertyModels)
            {
                model.PropertyChanged -= this.OnModelPropertyChanged;
                (model as IDisposable)?.Dispose();
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.Value))
            {
                this.NotifyPropertyChanged(nameof(this.Value));
                this.NotifyPropertyChanged(nameof(this.ValueAsString));
            }
        }
    }

    /// <summary>
    /// Makes property models from the browsable properties of the requested objects, through
    /// the type descriptor, grouped by category. Several objects give one merged model per
    /// property they all have.
    /// </summary>
    public class TypeDescriptorFactory : IDataFactory
    {
        private const string DefaultCategory = "Misc";

        public virtual IList<IDataModel> GetDataModels(IDataFactoryRequest request)
        {
            var objects = request?.DataObjects?.Where(o => o != null).ToList() ?? new List<object>();
            var properties = new List<IPropertyModel>();

            if (objects.Count == 1)
            {
                properties.AddRange(GetProperties(objects[0])
                    .Select(descriptor => this.CreatePropertyModel(objects[0], descriptor, request)));
            }
            else if (objects.Count > 1)
            {
                var perObject = objects.Select(o => GetProperties(o).ToDictionary(d => d.Name)).ToList();
                foreach (var descriptor in perObject[0].Values)
                {
                    if (!descriptor.Attributes.OfType<MergablePropertyAttribute>().All(a => a.AllowMerge))
                    {
                        continue;
                    }

                    if (!perObject.All(map => map.TryGetValue(descriptor.Name, out var other) && other.PropertyType == descriptor.PropertyType))
                    {
                        continue;
                    }

                    var models = objects.Select((o, i) => this.CreatePropertyModel(o, perObject[i][descriptor.Name], request)).ToList();
                    properties.Add(this.CreateMergedPropertyModel(models, request));
                }
            }

            return properties
                .Where(property => property != null)
                .GroupBy(property => string.IsNullOrEmpty(property.Category) ? DefaultCategory : property.Category)
                .Select(group => (IDataModel)this.CreateCategoryModel(group.Key, group.ToList(), request))
                .ToList();
        }

        protected virtual IPropertyModel CreatePropertyModel(object target, PropertyDescriptor propertyDescriptor, IDataFactoryRequest request)
        {
            return new PropertyDescriptorPropertyModel(target, propertyDescriptor);
        }

        protected virtual IPropertyModel CreateMergedPropertyModel(IList<IPropertyModel> propertyModels, IDataFactoryRequest request)
        {
            return new MergedPropertyModel(propertyModels);
        }

        protected virtual ICategoryModel CreateCategoryModel(string name, IList<IPropertyModel> properties, IDataFactoryRequest request)
        {
            return new CategoryModel(name, properties);
        }

        private static IEnumerable<PropertyDescriptor> GetProperties(object target)
        {
            return TypeDescriptor.GetProperties(target, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>();
        }
    }

    /// <summary>
    /// Orders property grid entries; the base orders by display name, ignoring case.
    /// </summary>
    public class DataModelSortComparer : IComparer<IDataModel>, IComparer
    {
        public virtual int Compare(IDataModel x, IDataModel y)
        {
            return string.Compare(x?.DisplayName, y?.DisplayName, StringComparison.OrdinalIgnoreCase);
        }

        int IComparer.Compare(object x, object y)
        {
            return this.Compare(x as IDataModel, y as IDataModel);
        }
    }
}
