/*
 * Keeps an in-memory map of named objects and, separately, copies data to the Windows clipboard.
 * AddItem and AddItems fill a plain Dictionary, where a repeated key overwrites the earlier value,
 * and the typed getters read it back by casting each stored value to the requested type.
 * CopyToClipboard does not use the map: it clears the system clipboard and writes the data. If
 * that fails, it falls back to plain text before reporting an error over the signal bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform
{
    internal sealed class ClipboardService : IClipboardService
    {
        public ClipboardService(ILogger logger, ISignalBus signalBus)
        {
            clipboardDictionary = new Dictionary<string, object>();
            this.logger = logger;
            this.signalBus = signalBus;
        }

        public void AddItem(string identifier, object item)
        {
            clipboardDictionary[identifier] = item;
        }

        public void AddItems<T>(IDictionary<string, T> items)
        {
            foreach (KeyValuePair<string, T> keyValuePair in items)
            {
                clipboardDictionary[keyValuePair.Key] = keyValuePair.Value;
            }
        }

        public bool CopyToClipboard(object data)
        {
            try
            {
                Clipboard.Clear();
                // copy: true asks Windows Forms to keep the data on the clipboard after the
                // application exits.
                Clipboard.SetDataObject(data, copy: true);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("The following exception was handled when trying to copy to the clipboard using Clipboard.SetDataObject", ex);
                var reportExceptionMessage = true;
                // Only string data gets the SetText retry, and a successful retry returns true
                // without showing the error message.
                if (data is string dataToCopyAsString)
                {
                    try
                    {
                        Clipboard.SetText(dataToCopyAsString);
                        reportExceptionMessage = false;
                        logger.Information("Having failed to copy to the clipboard via Clipboard.SetDataObject, using Clipboard.SetText was successful.");
                        return true;
                    }
                    catch (Exception ex2)
                    {
                        logger.Error("A second attempt was made to copy to the clipboard using Clipboard.SetText, that also failed with the following exception:", ex2);
                    }
                }

                if (reportExceptionMessage)
                {
                    // The user sees the error only when every attempt has failed.
                    signalBus.SendErrorMessage(PlatformResources.CopyToClipboardErrorText);
                }

                return false;
            }
        }

        public IDictionary<string, T> GetAllItems<T>()
        {
            // Every value is cast to T, so an entry that is not a T makes this throw.
            // GetItemsOfType filters by type instead.
            return clipboardDictionary.ToDictionary(a => a.Key, a => (T) a.Value);
        }

        public bool ContainsIdentifier(string identifier)
        {
            // Null or empty identifiers return false here, while TryGetItem passes them straight
            // to the dictionary.
            return !string.IsNullOrEmpty(identifier) && clipboardDictionary.ContainsKey(identifier);
        }

        public bool TryGetItem<T>(string identifier, out T item)
        {
            var value = clipboardDictionary.TryGetValue(identifier, out var result);
            // A found value is cast to T and throws if it is another type; a missing key gives
            // default(T).
            item = value ? (T) result : default;
            return value;
        }

        public IList<T> GetItemsOfType<T>()
        {
            return clipboardDictionary.Values.OfType<T>().ToList();
        }

        private readonly IDictionary<string, object> clipboardDictionary;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
    }
}
