using System;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    /// <remarks>
    /// Specifies the behavior of a performance counter when the value is computed for display by the performance monitor.
    /// </remarks>
    [Serializable]
    public class MetricDefinition : IMetricDefinition
    {
        /// <summary>
        /// Metric metadata: category, name, description and whether events are raised. Values are
        /// fixed after construction.
        /// </summary>
        public MetricDefinition(string category,
                                string name,
                                string description,
                                bool eventEnabled)
	    {
		    this.Category = category;
            this.Name = name;
            this.Description = description;
            this.EventEnabled = eventEnabled;
	    }

	    public string Category
		{
		    get; 
			private set; 
	    }

        public string Description
        {
            get;
            private set;
        }

        public bool EventEnabled
        {
            get;
            private set;
        }

        public string Name
		{
		    get; 
			private set; 
	    }
    }
}
