/*
 * Signal whose payload is a SetXAxisMappingArgs object, given unchanged to SignalBase by the
 * constructor.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.XAxisMapping;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Represents XAxisMapping signal.
    /// </summary>
    public sealed class SetXAxisMapping : SignalBase<SetXAxisMappingArgs>
    {
        public SetXAxisMapping(SetXAxisMappingArgs data) : base(data)
        {

        }
    }
}
