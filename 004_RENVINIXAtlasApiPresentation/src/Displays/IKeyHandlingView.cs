/*
 * Lets a view expose its data context as an IViewModel.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation.Displays;

public interface IKeyHandlingView
{
    IViewModel DataContext { get; }
}
