/*
 * Carries a page and the action applied to it as event data; both values are set once in the
 * constructor.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments
{
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(Api.Model.Page page, PageEventAction pageEventAction)
        {
            Page = page;
            PageEventAction = pageEventAction;
        }

        public Api.Model.Page Page { get; private set; }

        public PageEventAction PageEventAction { get; private set; }
    }
}
