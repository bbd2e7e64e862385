/*
 * Supplies a read-only ISortComparer for ordering property grid data models.
 */
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    public interface IConfigurationSortComparer
    {
        ISortComparer SortComparer { get; }
    }
}
