/*
 * Signal with the same DisplayPropertyChangedDetails payload as ClearDisplayModelProperty, built
 * from a display type and property name, and distinct only by its type.
 */
namespace RENVINIX.Atlas.Api.Presentation.Workbooks
{
    using RENVINIX.Atlas.Api.Core.Signals;
    using RENVINIX.Atlas.Api.Data;

    public sealed class WorkbookDisplayPropertyChanged : SignalBase<DisplayPropertyChangedDetails>
    {
        public WorkbookDisplayPropertyChanged(string displayType, string propertyName)
            : base(new DisplayPropertyChangedDetails(displayType, propertyName))
        {
        }
    }
}
