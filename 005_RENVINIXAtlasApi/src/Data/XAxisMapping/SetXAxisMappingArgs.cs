/*
 * Event data carrying an x-axis mapping adapter and, optionally, a page identifier.
 */
using System;
using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Api.Data.XAxisMapping
{
    public sealed class SetXAxisMappingArgs : EventArgs
    {
        public SetXAxisMappingArgs(IXAxisMappingAdapter xAxisMappingAdapter,
                                   String pageIdentifier)
        {
            this.XAxisMappingAdapter = xAxisMappingAdapter;
            this.PageIdentifier = pageIdentifier;
        }

        /// <summary>
        /// PageIdentifier stays null with this overload, which tells this construction path apart
        /// from the other one.
        /// </summary>
        public SetXAxisMappingArgs(IXAxisMappingAdapter xAxisMappingAdapter)
        {
            this.XAxisMappingAdapter = xAxisMappingAdapter;
        }

        public String PageIdentifier { get; private set; }

        public IXAxisMappingAdapter XAxisMappingAdapter { get; private set; }
    }
}
