/*
 * Turns a SQL Race ParameterBase into a platform parameter adapter.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Data;

internal interface IParameterAdapterFactory
{
    IParameterAdapter CreateAdapter(ParameterBase parameter);
}
