/*
 * Signal whose payload says which composite session, in which container, is switched on or off.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Signals {
    public class ToggleGlobalSessionEnabled : SignalBase<ToggleGlobalSessionEnabledDetails> {
        public ToggleGlobalSessionEnabled(ToggleGlobalSessionEnabledDetails data) : base(data) { }
    }

    /// <summary>
    /// Has no constructor and public setters, so senders fill it by object initializer; IsEnabled
    /// defaults to false if left unset.
    /// </summary>
    public class ToggleGlobalSessionEnabledDetails {
        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; set; }
        public CompositeSessionKey CompositeSessionKey { get; set; }
        public bool IsEnabled { get; set; }
    }
}
