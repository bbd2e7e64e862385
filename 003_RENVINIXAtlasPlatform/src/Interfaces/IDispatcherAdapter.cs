/*
 * Wraps WPF Dispatcher access: a Run call, and getting the dispatcher for a given thread or for
 * the current thread.
 */
using System.Windows.Threading;

namespace RENVINIX.Atlas.Platform.Interfaces;

internal interface IDispatcherAdapter
{
    void Run();
    Dispatcher FromThread(Thread thread);
    Dispatcher FromCurrentThread();
}
