/*
 * Payload-less signal sent after the configured x-axis mapping list changes; every instance
 * reports the same SignalId, generated once for the type in each run.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    public sealed class XAxisMappingsUpdated : ISignal
    {
        private static readonly Guid ID = Guid.NewGuid();
        #region Public Constructors
        public XAxisMappingsUpdated()
        {
        }
        #endregion

        #region ISignal Implementation
        public Guid SignalId
        {
            get { return ID; }
        }
        #endregion
    }
}
