/*
 * Workbook model: pages, page groups, displays, tool windows, parameters, color bars, x-axis
 * mappings and composite session container models, plus the file location, state flags, focus and
 * selection flags, and a serialized layout. Beside its typed properties it offers a string-keyed
 * value store, read through GetValue, TryGetValue or the indexer and written through SetValue or
 * SetValueWithoutNotify, and it raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    public interface IWorkbook
    {
        List<ColorBarModel> ColorBars { get; set; }

        List<CompositeSessionContainerModel> CompositeSessionContainerModels { get; set; }

        CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; set; }

        string Filename { get; set; }

        string FilePath { get; set; }

        string GlobalXAxisMappingName { get; set; }

        List<PageGroup> PageGroups { get; set; }

        /// <summary>
        /// Sections are keyed by string in a serializable dictionary.
        /// </summary>
        SerializableDictionary<string, WorkbookSection> Sections { get; set; }

        List<Page> Pages { get; set; }

        /// <summary>
        /// WorkbookState is a flag set, so several states can hold at once.
        /// </summary>
        WorkbookState State { get; set; }

        List<ToolWindow> ToolWindows { get; set; }

        List<XAxisMapping> XAxisMappings { get; set; }

        List<Display> Displays { get; set; }

        bool IsActive { get; set; }

        bool IsKeyboardFocusWithin { get; set; }

        bool IsOpen { get; set; }

        bool IsSelected { get; set; }

        List<ParameterModel> Parameters { get; set; }

        /// <summary>
        ///     the global workbook identifier
        /// </summary>
        Guid Guid { get; set; }

        string Identity { get; set; }

        bool IsValid { get; }

        string ParentIdentity { get; set; }

        string SerializedLayout { get; set; }

        string Title { get; set; }

        bool IsLockedToCurrentAssociation { get; set; }

        event PropertyChangedEventHandler PropertyChanged;

        object this[string propertyName] { get; set; }

        T GetValue<T>(string key);

        bool RemoveValue(string key);

        /// <summary>
        /// The overload with defaultValue gives the caller a fallback, and TryGetValue reports the
        /// result through its bool.
        /// </summary>
        T GetValue<T>(string key, T defaultValue);

        /// <summary>
        /// Takes the parent identity, which ParentIdentity also exposes.
        /// </summary>
        void Initialize(string parentIdentity);

        void OnClone(EntityBase parentItem);

        void SetValue<T>(string key, T item);

        /// <summary>
        /// Returns a ModelProperty, whereas SetValue returns nothing.
        /// </summary>
        ModelProperty SetValueWithoutNotify<T>(string key, T item);

        bool TryGetValue<T>(string key, out T value);
    }
}
