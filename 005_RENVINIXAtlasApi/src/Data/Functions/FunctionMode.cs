/*
 * Lists function modes numbered 0 to 5; only Instantaneous, CoverageCursor and LeadingEdge carry
 * Description attributes for display text.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public enum FunctionMode
    {
        [Description("Instantaneous")]
        Instantaneous = 0,

        [Description("Coverage cursor based")]
        CoverageCursor = 1,

        [Description("Leading edge")]
        LeadingEdge = 2,
        // Names other versions use.
        CSharp = 3,
        DotNet = 4,
        Fdl = 5
    }
}
