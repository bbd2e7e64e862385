/*
 * Declares a store of serialised layout strings keyed by window identity. It can be cleared, and a
 * layout can be duplicated from a source display container to a cloned one.
 */
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.Workbooks
{
  public interface ISerialisedLayoutProvider
  {
    void ClearCollection();
    string DuplicateSerialisedLayout(DisplayContainer sourceModel, DisplayContainer clonedModel);
    string GetSerialisedLayoutForWindow(string windowIdentity);
    void SetSerializedLayoutForWindow(string windowIdentity, string layout);
  }
}
