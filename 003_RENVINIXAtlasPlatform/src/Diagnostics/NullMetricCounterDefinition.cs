/*
 * Placeholder counter definition that returns fixed text for every descriptive property and false
 * for EventEnabled. It matches NullMetricDefinition apart from the added Units property, and
 * NullMetricCounter exposes it as its Definition.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using RENVINIX.Atlas.Api.Diagnostics;

    internal sealed class NullMetricCounterDefinition : IMetricCounterDefinition
    {
        public string Category
        {
            get { return "NullCategory"; }
        }

        public string Description
        {
            get { return "NullDescription"; }
        }

        public bool EventEnabled
        {
            get { return false; }
        }

        public string Name
        {
            get { return "NullMetricDescription"; }
        }

        public string Units
        {
            get { return "NullUnits"; }
        }
    }
}
