/*
 * Ranks severity from Trace (0) to Fatal (5); Information and Warning are aliases of Info and
 * Warn.
 */
namespace RENVINIX.Atlas.Api.Core.Diagnostics
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        // Names other versions use.
        Information = Info,
        Warning = Warn
    }
}
