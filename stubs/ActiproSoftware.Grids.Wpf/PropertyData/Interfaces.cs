// Stands in for the ActiproSoftware.Windows.Controls.Grids.PropertyData namespace (WPF control suite, property grid part): plain stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyData
{
    /// <summary>
    /// An entry of a property grid: a category or a property.
    /// </summary>
    public interface IDataModel : INotifyPropertyChanged
    {
        string Name { get; }

        string DisplayName { get; }

        string Description { get; }

        IList<IDataModel> Children { get; }

        bool IsExpanded { get; set; }
    }

    /// <summary>
    /// A category of properties.
    /// </summary>
    public interface ICategoryModel : IDataModel
    {
    }

    /// <summary>
    /// A property of one target, or of several merged.
    /// </summary>
    public interface IPropertyModel : IDataModel
    {
        string Category { get; }

        object Target { get; }

        object Value { get; set; }

        string ValueAsString { get; set; }

        Type ValueType { get; }

        TypeConverter Converter { get; }

        bool HasStandardValues { get; }

        IEnumerable StandardValues { get; }

        IEnumerable<string> StandardValuesAsStrings { get; }

        bool IsReadOnly { get; }

        bool IsValueReadOnly { get; }

        bool IsModified { get; }

        bool CanResetValue { get; }

        void ResetValue();

        PropertyEditor ValuePropertyEditor { get; set; }

        DataTemplate ValueTemplate { get; }

        object ValueTemplateKey { get; }

        DefaultValueTemplateKind ValueTemplateKind { get; }

        DataTemplateSelector ValueTemplateSelector { get; }
    }

    /// <summary>
    /// What a data factory is asked for: the models of these objects.
    /// </summary>
    public interface IDataFactoryRequest
    {
        IList<object> DataObjects { get; }
    }

    /// <summary>
    /// Makes the categories and properties of the requested objects.
    /// </summary>
    public interface IDataFactory
    {
        IList<IDataModel> GetDataModels(IDataFactoryRequest request);
    }

    /// <summary>
    /// A request for the models of some objects.
    /// </summary>
    public class DataFactoryRequest : IDataFactoryRequest
    {
        public DataFactoryRequest(IEnumerable<object> dataObjects)
        {
            this.DataObjects = (dataObjects ?? Enumerable.Empty<object>()).Where(o => o != null).ToList().AsReadOnly();
        }

        public IList<object> DataObjects { get; }
    }
}
