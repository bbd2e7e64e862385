/*
 * Extends the public parameter interface with two overloads that set a conversion with a format
 * override, one also taking units.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Parameters
{
    public interface IParameterInternal : IParameter
    {
        void SetConversion(IConversion conversion, string formatOverride);
        void SetConversion(IConversion conversion, string formatOverride, string units);
    }
}
