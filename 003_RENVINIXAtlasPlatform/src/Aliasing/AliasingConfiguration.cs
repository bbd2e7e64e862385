using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Aliasing
{
    /// <summary>
    /// Container class for aliasing configuration.
    /// </summary>
    public class AliasingConfiguration
    {
        /// <summary>
        /// A public field so the XML serializer writes it; it is never null after default
        /// construction.
        /// </summary>
        public List<Alias> Aliases;

        public AliasingConfiguration()
        {
            Aliases = new List<Alias>();
        }
    }
}
