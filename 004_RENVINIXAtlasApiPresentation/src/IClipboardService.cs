using System.Collections.Generic;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The application clipboard: items kept by identifier, plus copying to the system clipboard.
    /// </summary>
    public interface IClipboardService
    {
        void AddItem(string identifier, object item);

        void AddItems<T>(IDictionary<string, T> items);

        bool CopyToClipboard(object data);

        IDictionary<string, T> GetAllItems<T>();

        bool ContainsIdentifier(string identifier);

        bool TryGetItem<T>(string identifier, out T item);

        IList<T> GetItemsOfType<T>();
    }
}
