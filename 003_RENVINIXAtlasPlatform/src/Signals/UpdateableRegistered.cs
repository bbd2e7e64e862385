using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Signals
{
    /// <inheritdoc cref="ISignal" />
    /// <summary>
    /// A signal that is sent when updateables (i.e <see cref="IKernel{TKernelContext,TImportFile}"/>) are registered.
    /// </summary>
    internal class UpdateableRegistered : ISignal
    {
        /// <summary>
        /// Neither argument is checked for null.
        /// </summary>
        public UpdateableRegistered(IUpdateable updateable, string name)
        {
            this.Name = name;
            this.Updateable = updateable;
        }

        /// <inheritdoc />
        public Guid SignalId => Id;

        public string Name { get; }

        /// <summary>
        /// Static so receivers can match SignalId against this without an instance; it must differ
        /// from UpdateableUnregistered.Id.
        /// </summary>
        public static readonly Guid Id = new Guid("{5A291BD4-7B90-4EAA-893B-B17141DE064A}");

        public IUpdateable Updateable { get; }
    }
}
