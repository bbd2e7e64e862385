/*
 * Wraps an action so that the running thread is first given the supplied name. A null action still
 * yields a wrapper, which then only sets the name.
 */
using System.Threading;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal class ThreadNamingHelper : IThreadNamingHelper
    {
        public System.Action PrependThreadNamingAction(string name, System.Action action)
        {
            return () =>
            {
                Thread.CurrentThread.Name = name;
                action?.Invoke();
            };
        }
    }
}
