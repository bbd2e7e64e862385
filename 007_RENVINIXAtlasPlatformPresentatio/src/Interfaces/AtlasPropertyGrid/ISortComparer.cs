/*
 * Orders two property grid data models through an integer comparison result.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyData;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid
{
    public interface ISortComparer
    {
        int Compare(IDataModel x, IDataModel y);
    }
}
