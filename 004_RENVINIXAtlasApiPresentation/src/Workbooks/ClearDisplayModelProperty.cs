/*
 * Signal whose payload packs a display type and property name into DisplayPropertyChangedDetails;
 * it has no behaviour beyond construction.
 */
namespace RENVINIX.Atlas.Api.Presentation.Workbooks
{
    using RENVINIX.Atlas.Api.Core.Signals;
    using RENVINIX.Atlas.Api.Data;

    public sealed class ClearDisplayModelProperty : SignalBase<DisplayPropertyChangedDetails>
    {
        public ClearDisplayModelProperty(string displayType, string propertyName)
            : base(new DisplayPropertyChangedDetails(displayType, propertyName))
        {
        }
    }
}
