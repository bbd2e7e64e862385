/*
 * Converts a primary-session timestamp into this controller's time base, and hands the
 * controller's manual offset to its own conversion methods, which take the x-axis mapping.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Extensions;

public static class CompositeSessionControllerExtensions
{
    public static long OffsetFromPrimary(this ICompositeSessionController compositeSessionController, long primaryTimestamp)
    {
        // The primary timestamp is used unchanged only in absolute whole-session compare mode on a
        // historical session; otherwise DefaultOffset is added, e.g. 1000 with an offset of 250
        // gives 1250.
        return compositeSessionController.SessionCompareMode == SessionCompareMode.AbsoluteWholeSession && compositeSessionController.State == SessionState.Historical ? primaryTimestamp : primaryTimestamp + compositeSessionController.DefaultOffset;
    }

    public static double ToGenericOffset(this ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance)
    {
        return compositeSessionController.ManualOffset.ToGenericOffset(compositeSessionController, xAxisMappingInstance);
    }

    public static long ToTimeOffset(this ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance)
    {
        return compositeSessionController.ManualOffset.ToTimeOffset(compositeSessionController, xAxisMappingInstance);
    }
}
