/*
 * Tests the menu registry. Entries are kept per source id. A source cannot register the same menu
 * path twice but may add any number of separators. Each accepted registration raises
 * MenuItemRegistered unless notifications are deferred, and a refresh replaces a source's entries.
 * Each test gives the registry a new, empty ConcurrentDictionary as its store.
 */
namespace RENVINIX.Atlas.Tests.PlatformPresentation;

using System.Collections.Concurrent;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Menu;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Tests.Api;

/// <summary>
/// The menu registry the initialisers fill (the menu manager that orders its entries into menus
/// builds WPF menu items, which can't be made here).
/// </summary>
public class MenuRegistryTests
{
    /// <summary>
    /// The separator title from the resources, which the registry lets one source register more
    /// than once.
    /// </summary>
    private static readonly string Separator = PresentationResources.MenuSeparatorTitle;

    private static MenuRegistry NewRegistry() =>
        new(Fake<ILogger>.Create().Object, new ConcurrentDictionary<Guid, IList<IMenuRegistration>>());

    [Fact]
    public void ASourceRegistersEachItemOnceButAnyNumberOfSeparators()
    {
        var registry = NewRegistry();
        var notified = new List<IMenuRegistration>();
        registry.MenuItemRegistered += (_, e) => notified.Add(e.MenuRegistration);
        var tools = Guid.NewGuid();

        var options = registry.Register(tools, new DelegateCommand(() => { }), 322, "Tools", "Settings..");
        Assert.NotNull(registry.Register(tools, null, 321, "Tools", Separator));
        Assert.NotNull(registry.Register(tools, null, 331, "Tools", Separator));
        // The second Settings.. from the same source is refused with null, even though its index
        // 323 differs.
        Assert.Null(registry.Register(tools, new DelegateCommand(() => { }), 323, "Tools", "Settings.."));
        // Another source may register the same path; the menu keeps the first with a command.
        Assert.NotNull(registry.Register(Guid.NewGuid(), null, 322, "Tools", "Settings.."));

        // Retrieve returns entries in registration order, 322, 321, 331, not sorted by index.
        Assert.Equal(new[] { 322, 321, 331 }, registry.Retrieve(tools).Select(r => r.Index));
        Assert.Same(options, notified[0]);
        // Four notifications: three from this source and one from the other source. The refused
        // duplicate sent none.
        Assert.Equal(4, notified.Count);
        // RetrieveAll spans every source, so it also counts four.
        Assert.Equal(4, registry.RetrieveAll().Count());
    }

    [Fact]
    public void DeferredRegistrationsNotifyOnceAndARefreshReplacesASourcesItems()
    {
        var registry = NewRegistry();
        var notifications = 0;
        registry.MenuItemRegistered += (_, _) => notifications++;
        var file = Guid.NewGuid();

        // Disposing the returned object ends the deferral and sends one notification covering both
        // registrations.
        using (registry.DeferMenuItemRegistrationNotifications())
        {
            registry.Register(file, null, 11, "File", "Open");
            registry.Register(file, null, 16, "File", "Save");
            Assert.Equal(0, notifications);
        }

        Assert.Equal(1, notifications);

        var save = new DelegateCommand(() => { });
        // The refresh replaces the source's Open and Save with the single Save given, keeps its
        // command, and sends one notification.
        registry.RefreshRegistrations(new[] { new MenuRegistryEntry(file, save, 16, "File", "Save") });
        Assert.Equal(2, notifications);
        Assert.Same(save, Assert.Single(registry.Retrieve(file)).Command);

        // Items given no place are numbered after every place a caller can choose.
        var unplaced = registry.Register(file, null, int.MaxValue, "File", "Recent");
        // int.MaxValue gets an index above ushort.MaxValue (65535), and each later unplaced item
        // gets a higher one.
        Assert.True(unplaced.Index > ushort.MaxValue);
        Assert.True(registry.Register(file, null, int.MaxValue, "File", "Exit").Index > unplaced.Index);

        // Unregister returns true when it removes the source's entries, and false when the source
        // has none left.
        Assert.True(registry.Unregister(file));
        Assert.False(registry.Unregister(file));
        Assert.Empty(registry.Retrieve(file));
    }
}
