// Stands in for the ActiproSoftware.Windows.Data.Filtering namespace (WPF control suite, shared part): plain stand-in.
namespace ActiproSoftware.Windows.Data.Filtering
{
    /// <summary>
    /// What a filter says about an item.
    /// </summary>
    public enum DataFilterResult
    {
        /// <summary>The item passes; its parent may still be denied.</summary>
        Allow,

        /// <summary>The item and all its children pass.</summary>
        AllowAll,

        /// <summary>The item is denied; its children may still pass.</summary>
        Deny,

        /// <summary>The item and all its children are denied.</summary>
        DenyAll,
    }

    /// <summary>
    /// A filter of items.
    /// </summary>
    public interface IDataFilter
    {
        DataFilterResult Filter(object item, object context);
    }

    /// <summary>
    /// Base of filters.
    /// </summary>
    public abstract class DataFilterBase : IDataFilter
    {
        public abstract DataFilterResult Filter(object item, object context);
    }

    /// <summary>
    /// Base of filters that decide by a test of each item.
    /// </summary>
    public abstract class BooleanFilterBase : DataFilterBase
    {
    }
}
