using System.Collections.Generic;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The program's own clipboard of copied items, beside the system clipboard.
    /// </summary>
    public interface IClipboardService
    {
        void AddItem(string identifier, object item);

        void AddItems<T>(IDictionary<string, T> items);

        bool ContainsIdentifier(string identifier);

        bool CopyToClipboard(object data);

        IDictionary<string, T> GetAllItems<T>();

        IList<T> GetItemsOfType<T>();

        bool TryGetItem<T>(string identifier, out T item);
    }
}
