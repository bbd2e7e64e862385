/*
 * Exposes a conversion's name, units and format string, plus a settable text flag.
 */
namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IConversion
    {
        string FormatString { get; }

        string Name { get; }

        string Units { get; }

        bool IsTextConversion { get; set; }
    }
}
