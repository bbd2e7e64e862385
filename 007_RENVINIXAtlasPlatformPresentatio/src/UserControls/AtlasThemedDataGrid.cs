using System.Linq;
using ActiproSoftware.Windows.Controls.DataGrid;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls
{
    public class AtlasThemedDataGrid : ThemedDataGrid
    {
        static AtlasThemedDataGrid()
        {
            // The coerce callback returns the value unchanged.
            ItemsSourceProperty.OverrideMetadata(
                typeof(AtlasThemedDataGrid),
                new System.Windows.FrameworkPropertyMetadata(null, OnCoerceItemsSourceProperty));
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // This is a hack to get around an issue, wherein the sort order would disappear on switching
            // from a null items source to a populated items source.

            System.ComponentModel.SortDescription[] currentSortDescriptions = null;

            // Sorts are captured only when the source is being cleared, and re-added after the
            // base call. For example, a grid sorted by Name keeps that sort through null and back
            // to a list.
            if (newValue == null)
            {
                // Copied to an array because the base call changes the live collection.
                currentSortDescriptions = this.Items.SortDescriptions.ToArray();
            }

            base.OnItemsSourceChanged(oldValue, newValue);

            if (currentSortDescriptions != null)
            {
                foreach (var s in currentSortDescriptions)
                {
                    this.Items.SortDescriptions.Add(s);
                }
            }
        }

        private static object OnCoerceItemsSourceProperty(System.Windows.DependencyObject d, object baseValue)
        {
            return baseValue;
        }
    }
}
