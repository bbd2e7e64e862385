/*
 * Changes reported through either method also raise a notification for the indexer path "Item[]",
 * so bindings to indexed values re-read them.
 */
using System.Runtime.CompilerServices;

using RENVINIX.Atlas.Api.Core.Presentation;

namespace RENVINIX.Atlas.Api.Presentation
{
    public abstract class DisposableBindableBaseWithIndexer : DisposableBindableBase
    {
        public const string IndexerName = "Item";
        private const string IndexerBindingPath = IndexerName + "[]";

        /// <summary>
        /// Three names give four events, one per name and then a single indexer event; an empty
        /// call raises only the indexer event.
        /// </summary>
        protected void OnPropertiesChanged(params string[] propertyNames)
        {
            foreach (string name in propertyNames)
            {
                base.OnPropertyChanged(name);
            }

            base.OnPropertyChanged(IndexerBindingPath);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            base.OnPropertyChanged(IndexerBindingPath);
        }
    }
}
