/*
 * Public, disposable context that gives display plugins the display parameter service.
 */
using System;
using RENVINIX.Atlas.Client.Presentation.Services;

namespace RENVINIX.Atlas.Client.Presentation.Displays
{
    public interface IDisplayPluginServiceContext : IDisposable
    {
        IDisplayParameterService DisplayParameterService { get; }
    }
}
