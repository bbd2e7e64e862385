/*
 * Extends the shared mapping list with commands to add, remove, remove all and reorder mappings,
 * and exposes the selected mapping adapter.
 */
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.AxisMapping
{
    /// <summary>
    /// Represents a configuration view model for Time Axis options.
    /// </summary>
    public interface IXAxisMappingsConfigurationViewModel : IXAxisMappingsViewModelBase
    {
        ICommand AddXAxisMappingCommand { get; }
        ICommand MoveXAxisMappingDownCommand { get; }
        ICommand MoveXAxisMappingUpCommand { get; }
        ICommand RemoveAllXAxisMappingsCommand { get; }
        ICommand RemoveXAxisMappingCommand { get; }
        /// <summary>
        /// Getter only, so selection cannot be set through this interface.
        /// </summary>
        IXAxisMappingAdapterViewModel SelectedXAxisMapping { get; }
    }
}
