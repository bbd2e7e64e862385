using System;
using System.Windows;

namespace RENVINIX.Atlas.Client;

/// <summary>
/// Starts the platform (container, initialisers and plugins) and then opens the main window, whose
/// dock site and bindings resolve from the started container. The program ends with the main
/// window, and the container's services are disposed with it.
/// </summary>
public partial class App : Application
{
    private ClientBootstrapper bootstrapper;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        bootstrapper = new ClientBootstrapper();
        bootstrapper.Run();

        MainWindow = new MainWindow(bootstrapper.Components);
        MainWindow.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        (bootstrapper?.Components as IDisposable)?.Dispose();
        base.OnExit(e);
    }
}
