/*
 * Exposes the static WPF Dispatcher calls through the IDispatcherAdapter instance interface. Run
 * enters the current thread's dispatcher loop and blocks until it shuts down. FromThread and
 * FromCurrentThread return null for a thread that has no dispatcher.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Threading;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform
{
    [ExcludeFromCodeCoverage]
    internal class DispatcherAdapter : IDispatcherAdapter
    {
        public void Run()
        {
            Dispatcher.Run();
        }

        public Dispatcher FromThread(Thread thread)
        {
            return Dispatcher.FromThread(thread);
        }

        public Dispatcher FromCurrentThread()
        {
            return Dispatcher.FromThread(Thread.CurrentThread);
        }
    }
}
