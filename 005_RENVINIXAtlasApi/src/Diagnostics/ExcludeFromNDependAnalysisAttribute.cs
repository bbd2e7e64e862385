/*
 * Marker attribute, applicable once to any target, carrying an optional reason that defaults to
 * null.
 */
using System;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class ExcludeFromNDependAnalysisAttribute : Attribute
    {
        public ExcludeFromNDependAnalysisAttribute(string reason = null)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }
    }
}
