/*
 * Signal carrying an IScopeIdentity as its data, passed to the constructor; the class is not
 * sealed.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public class XAxisMappingRemoved : SignalBase<IScopeIdentity>
    {
        public XAxisMappingRemoved(IScopeIdentity scopeIdentity)
            : base(scopeIdentity)
        {
        }
    }
}
