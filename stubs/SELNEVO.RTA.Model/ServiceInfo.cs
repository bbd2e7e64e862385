// Stands in for the outside library SELNEVO.RTA.Model (ServiceInfo): working replacement.
namespace SELNEVO.RTA.Model
{
    /// <summary>What the service says about itself; any field may be null.</summary>
    public sealed class ServiceInfo
    {
        public string Label { get; set; }

        public string Description { get; set; }

        public string ServerVersion { get; set; }
    }
}
