/*
 * Placeholder metric definition with constant text for category, description and name, and
 * EventEnabled always false. NullMetricTimer exposes one as its Definition.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using RENVINIX.Atlas.Api.Diagnostics;

    internal sealed class NullMetricDefinition : IMetricDefinition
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
    }
}
