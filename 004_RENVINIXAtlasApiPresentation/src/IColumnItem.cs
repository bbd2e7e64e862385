/*
 * Describes one grid column through its binding, converter, format, width, order and header, plus
 * flags for visibility, locking, sorting, filtering and column role; changes are announced through
 * property change notification.
 */
using System;
using System.ComponentModel;

using System.Windows.Data;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IColumnItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Binding, Converter, DataType and Format are read-only here, while layout and flag
        /// properties can be set.
        /// </summary>
        Binding Binding { get; }

        IValueConverter Converter { get; }

        Type DataType { get; }

        int DisplayIndex { get; set; }

        string Format { get; }

        string Header { get; set; }

        bool IsActiveColumn { get; set; }

        bool IsAliasColumn { get; set; }

        bool IsChecked { get; set; }

        bool IsColorColumn { get; set; }

        bool IsDataSourceColumn { get; set; }

        bool IsFilterable { get; set; }

        bool IsFixedSessionSetColumn { get; set; }

        bool IsIdentifierColumn { get; set; }

        bool IsLocked { get; set; }

        bool IsPinnedColumn { get; set; }

        bool IsReadOnly { get; set; }

        bool IsSortable { get; set; }

        bool IsStateColumn { get; set; }

        bool IsVisible { get; set; }

        string Name { get; set; }

        double Width { get; set; }
    }
}
