/*
 * Supplies a unique user id, as a string, through one call.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

public interface IUniqueUserIdProvider
{
    string Get();
}
