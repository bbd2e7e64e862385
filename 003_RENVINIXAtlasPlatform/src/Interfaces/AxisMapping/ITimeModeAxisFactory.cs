/*
 * Creates the axis used in time mode through one call.
 */
using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.Interfaces.AxisMapping;

internal interface ITimeModeAxisFactory
{
    IAxis CreateAxis();
}
