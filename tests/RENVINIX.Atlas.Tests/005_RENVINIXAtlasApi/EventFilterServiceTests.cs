/*
 * Checks the event filter service on top of a real event data provider. It notifies, per composite
 * session key, when filtered events are ready. It drops events whose id is excluded within their
 * group, whose whole group is excluded, or whose priority is excluded; inverting keeps only those
 * events. It also answers cursor lookups for the next or previous event of an id. The notified
 * list records the key of each notification.
 */
namespace RENVINIX.Atlas.Tests.Api;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Sessions;

public class EventFilterServiceTests
{
    private readonly Fake<ISessionService> sessionService = Fake<ISessionService>.Create();
    private readonly EventFilterService filterService;
    private readonly List<string> notified = new();

    public EventFilterServiceTests()
    {
        var provider = new EventDataProvider(this.sessionService.Object, Fake<ILogger>.Create().Object);
        this.filterService = new EventFilterService(provider);
        this.filterService.FilteredEventsAvailable += (_, e) => this.notified.Add(e.CompositeSessionKey.ToString());
    }

    [Fact]
    public void ExcludedIdsGroupsAndPrioritiesAreFilteredOutAndInvertingKeepsOnlyThem()
    {
        var session = new LoadedSession(
            this.sessionService,
            new TestEvent(10, "E1:Overheat", "Engine"),
            new TestEvent(20, "E2:Low oil", "Engine"),
            new TestEvent(30, "G1:Gear", "Gearbox"),
            new TestEvent(40, "D1:Debug", "Chassis", EventPriority.Debug));

        // Loading the session alone sends one notification, carrying its key.
        Assert.Equal(new[] { session.Key.ToString() }, this.notified);

        // An empty set excludes the whole Gearbox group, while the Engine set excludes only E1.
        var exclusions = new Dictionary<string, ISet<string>>
        {
            { "Engine", new HashSet<string> { "E1" } },
            { "Gearbox", new HashSet<string>() },
        };
        // With Debug passed as the priority, D1 is dropped too, leaving only E2.
        this.filterService.UpdateFilter(exclusions, EventPriority.Debug, false);
        Assert.Equal(new[] { "E2" }, this.filterService.GetFilteredEventsForCompositeSession(session.Key, 0, 100).Select(e => e.DisplayId));

        // Inverting returns exactly the dropped events, E1, G1 and D1, in time order.
        this.filterService.UpdateFilter(exclusions, EventPriority.Debug, true);
        Assert.Equal(new[] { "E1", "G1", "D1" }, this.filterService.GetFilteredEventsForCompositeSession(session.Key, 0, 100).Select(e => e.DisplayId));
    }

    [Fact]
    public void LiveEventNotifiesOnlyWhenItPassesTheFilter()
    {
        var session = new LoadedSession(this.sessionService, new TestEvent(10, "E1:Overheat"));
        this.notified.Clear();
        // E9 is the only id listed for exclusion here.
        this.filterService.UpdateFilter(new Dictionary<string, ISet<string>> { { "Engine", new HashSet<string> { "E9" } } }, EventPriority.None, false);

        session.Controller.Raise("EventDataAdded", session.Controller.Object, new SessionEventDataEventArgs(null, new TestEvent(20, "E9:Hidden")));
        // The hidden live event sends nothing; the list was cleared after loading so only live
        // notifications count.
        Assert.Empty(this.notified);

        session.Controller.Raise("EventDataAdded", session.Controller.Object, new SessionEventDataEventArgs(null, new TestEvent(30, "E3:Shown")));
        // A live event that passes the filter sends exactly one notification.
        Assert.Single(this.notified);
    }

    [Fact]
    public void EventTrackingFindsTheNextAndPreviousEventOfAnIdAwayFromTheCursor()
    {
        var session = new LoadedSession(
            this.sessionService,
            new TestEvent(10, "E1:a"),
            new TestEvent(20, "E2:b"),
            new TestEvent(30, "E1:c"),
            new TestEvent(40, "E1:d"));

        // As the container's event tracking asks: cursor to end going forward, start to cursor going back.
        var forward = this.filterService.GetFilteredEventsForCompositeSession(session.Key, 25, 100);
        // Going back, the query runs from the start to the cursor.
        var back = this.filterService.GetFilteredEventsForCompositeSession(session.Key, 0, 30);

        // From cursor 25 the next E1 is at 30, and from 30 it is at 40, so an event at the cursor
        // itself is never returned as the next one.
        Assert.Equal(30, forward.GetNextTimestampForEvent(25, "E1"));
        Assert.Equal(40, this.filterService.GetFilteredEventsForCompositeSession(session.Key, 30, 100).GetNextTimestampForEvent(30, "E1"));
        // With no E2 after the cursor, the answer is long.MaxValue.
        Assert.Equal(long.MaxValue, forward.GetNextTimestampForEvent(25, "E2"));
        // Going back from 30 the previous E1 is at 10, so the one at the cursor is skipped here
        // too.
        Assert.Equal(10, back.GetPreviousTimestampForEvent(30, "E1"));
    }
}
