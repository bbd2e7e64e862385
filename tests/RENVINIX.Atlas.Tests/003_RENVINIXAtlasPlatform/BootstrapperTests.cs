namespace RENVINIX.Atlas.Tests.Platform;

using System.Text.RegularExpressions;
using Autofac;
using Autofac.Core;

[Collection(BootstrapperCollection.Name)]
public class BootstrapperTests
{
    private readonly BootstrapperContainer platform;

    public BootstrapperTests(BootstrapperContainer platform)
    {
        this.platform = platform;
    }

    /// <summary>
    /// Desktop assemblies that are not there on Linux.
    /// </summary>
    private static readonly string[] DesktopAssemblies = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Windows.Forms", "System.Xaml" };

    private static readonly Regex UnresolvedParameter = new Regex(@"Cannot resolve parameter '(?<type>[^ ']+) ");

    /// <summary>
    /// Left out: services whose construction needs a WPF type here, either directly or through a
    /// presentation service (RENVINIX.Atlas.Api.Presentation) that the WPF part registers, and
    /// components built around a value their creator passes in (a session-data library or
    /// telemetry object), which nothing resolves on its own.
    /// </summary>
    [Fact]
    public void EveryServiceRegisteredByThePlatformResolves()
    {
        var failures = new List<string>();

        foreach (var registration in platform.Container.ComponentRegistry.Registrations)
        {
            foreach (var service in registration.Services.OfType<IServiceWithType>().Cast<Service>())
            {
                try
                {
                    platform.Container.ResolveService(service);
                }
                catch (Exception ex)
                {
                    if (!IsLeftOut(ex))
                    {
                        failures.Add($"{service}: {Innermost(ex).Message}");
                    }
                }
            }
        }

        Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
    }

    private static Exception Innermost(Exception ex) => ex.InnerException == null ? ex : Innermost(ex.InnerException);

    private static bool IsLeftOut(Exception ex)
    {
        for (var e = ex; e != null; e = e.InnerException)
        {
            if ((e is FileNotFoundException || e is TypeLoadException) && DesktopAssemblies.Any(e.Message.Contains))
            {
                return true;
            }

            var unresolved = UnresolvedParameter.Match(e.Message);
            if (unresolved.Success)
            {
                var type = unresolved.Groups["type"].Value;
                return type.StartsWith("RENVINIX.Atlas.Api.Presentation.", StringComparison.Ordinal) || !type.StartsWith("RENVINIX.", StringComparison.Ordinal);
            }
        }

        return false;
    }
}
