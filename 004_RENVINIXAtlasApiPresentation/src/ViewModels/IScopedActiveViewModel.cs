/*
 * Adds a scope identity, a data-retrieval flag, an association lock, a serialization id,
 * descendant selection checks and icon colouring to the active view model.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface IScopedActiveViewModel : IActiveViewModel
  {
    IScopeIdentity ScopeIdentity { get; set; }
    bool ShouldRetrieveData { get; set; }
    void Initialise();
    bool IsLockedToCurrentAssociation { get; set; }
    bool SelectedIsDescendant(string identity);
    string SerializationId { get; set; }
    void SetIcon(AtlasColor color);
  }
}
