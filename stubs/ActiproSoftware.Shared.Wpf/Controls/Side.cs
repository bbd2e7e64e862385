// Stands in for the ActiproSoftware.Windows.Controls namespace (WPF control suite, shared part): plain stand-in.
namespace ActiproSoftware.Windows.Controls
{
    /// <summary>
    /// A side of a rectangle, e.g. where a tab strip is placed.
    /// </summary>
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom,
    }
}
