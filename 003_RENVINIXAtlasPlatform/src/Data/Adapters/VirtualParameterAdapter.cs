/*
 * Wraps a parameter for the virtual parameter interface. It adds Definition, which gives the
 * function code when the wrapped parameter is a virtual one.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    internal class VirtualParameterAdapter : ParameterAdapter, IVirtualParameterAdapter
    {
        public VirtualParameterAdapter(ParameterBase parameter) : base(parameter)
        {
        }

        public string Definition
        {
            get
            {
                var p = this.Parameter;

                // Any parameter that is not virtual gives null.
                return (p as VirtualParameter)?.FunctionCode;
            }
        }
    }
}
