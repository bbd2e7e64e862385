using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors;

public interface IColumnDefinition
{
    /// <summary>
    /// Provide the name of the column.
    /// </summary>
    string Header { get; }

    /// <summary>
    /// The index position of the column.
    /// </summary>
    int Index { get; }
        
    /// <summary>
    /// Property that the column is bound to.
    /// </summary>
    string Property { get; }

    /// <summary>
    /// Width is the only settable member, so a column's header, index and bound property stay fixed
    /// once created and only its width can change.
    /// </summary>
    DataGridLength Width { get; set; }
}
