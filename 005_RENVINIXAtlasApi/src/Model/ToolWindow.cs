/*
 * A serializable EntityBase record holding a dock position, a width and a plugin Guid.
 */
using System;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    public class ToolWindow : EntityBase
    {
        public Position DockPosition { get; set; }

        public Guid PluginIdentifier { get; set; }
        
        public int Width { get; set; }
    }
}
