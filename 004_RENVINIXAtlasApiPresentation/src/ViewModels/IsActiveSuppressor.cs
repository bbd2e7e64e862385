/*
 * Holds a single static, process-wide boolean flag, Suppress, that any code can set and read.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    public static class IsActiveSuppressor
    {
        public static bool Suppress { get; set; }
    }
}
