/*
 * Exposes two metric definitions in the ATLAS_Display category. Each is named after its property
 * through nameof, so renaming a property also renames its metric.
 */
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    [ExcludeFromCodeCoverage]
    public static class MetricCounterDefinitions
    {
        /// <summary>
        /// Each read builds a new instance, so two reads return distinct objects. This definition
        /// has eventEnabled set to true and no units.
        /// </summary>
        public static IMetricDefinition RemoveChildDisplay
        {
            get
            {
                return new MetricDefinition("ATLAS_Display",
                                            nameof(RemoveChildDisplay),
                                            "The time taken to remove a child display from a display",
                                            true);
            }
        }

        /// <summary>
        /// A counter definition with eventEnabled set to false and units in milliseconds.
        /// </summary>
        public static IMetricCounterDefinition UpdateParameterValues
        {
            get
            {
                return new MetricCounterDefinition("ATLAS_Display",
                                                   nameof(UpdateParameterValues),
                                                   "The time taken to update all parameter values.",
                                                   false,
                                                   "ms");
            }
        }
    }
}
