/*
 * Sets a toolbar item's enabled state, found by parent toolbar and name.
 */
namespace RENVINIX.Atlas.Api.Presentation.Toolbar
{
    public interface IToolbarManager
    {
        void SetIsEnabled(string parentToolbarName, string name, bool value);
    }
}
