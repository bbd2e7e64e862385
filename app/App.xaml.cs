using System.Windows;

namespace RENVINIX.Atlas.Client;

/// <summary>
/// Starts the platform (container, initialisers and plugins) and then opens the main window, whose
/// dock site and bindings resolve from the started container.
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var bootstrapper = new ClientBootstrapper();
        bootstrapper.Run();

        MainWindow = new MainWindow(bootstrapper.Components);
        MainWindow.Show();
    }
}
