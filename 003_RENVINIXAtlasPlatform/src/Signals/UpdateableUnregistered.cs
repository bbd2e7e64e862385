using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Signals
{
    /// <inheritdoc cref="ISignal" />
    /// <summary>
    /// A signal that is sent when updateables (i.e <see cref="IKernel{TKernelContext,TImportFile}"/>) are unregistered.
    /// </summary>
    internal class UpdateableUnregistered : ISignal
    {
        /// <summary>
        /// Static so receivers can match SignalId without an instance; differs from
        /// UpdateableRegistered.Id.
        /// </summary>
        public static readonly Guid Id = new Guid("{8D295B65-5122-45D7-A033-7F6D2A88898A}");

        private readonly IUpdateable updateable;

        /// <summary>
        /// Carries no name, unlike UpdateableRegistered; the updateable is not checked for null.
        /// </summary>
        public UpdateableUnregistered(IUpdateable updateable)
        {
            this.updateable = updateable;
        }

        /// <inheritdoc />
        public Guid SignalId => Id;

        public IUpdateable Updateable => this.updateable;
    }
}
