// Stands in for the outside library SELNEVO.RTA.Model (session metamodel): working replacement.
namespace SELNEVO.RTA.Model
{
    using System.Collections.Generic;

    /// <summary>What the service's sessions hold: for each session detail, its known values.</summary>
    public sealed class SessionMetamodel
    {
        public IDictionary<string, PropertyMetamodel> Details { get; set; } = new Dictionary<string, PropertyMetamodel>();
    }

    public sealed class PropertyMetamodel
    {
        public PropertyConstraints Constraints { get; set; } = new PropertyConstraints();
    }

    public sealed class PropertyConstraints
    {
        /// <summary>The values the property takes.</summary>
        public IList<object> Values { get; set; } = new List<object>();
    }
}
