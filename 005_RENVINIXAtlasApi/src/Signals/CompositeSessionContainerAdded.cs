/*
 * Signal whose payload is the container controller event args, given unchanged to SignalBase; the
 * class is not sealed.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals {
    public class CompositeSessionContainerAdded : SignalBase<CompositeSessionContainerControllerEventArgs> {
        public CompositeSessionContainerAdded(CompositeSessionContainerControllerEventArgs data) : base(data) { }
    }
}
