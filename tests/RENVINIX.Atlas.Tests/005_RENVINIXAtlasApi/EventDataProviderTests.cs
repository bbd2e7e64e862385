/*
 * Checks how the event data provider turns a composite session's events into sorted items. It
 * drops exact repeats and moves events that share a timestamp to unique timestamps. It splits each
 * description into a display id and text, answers inclusive range queries, and adds live events
 * reported by the session controller. Each test builds the provider over a fake session service
 * and a fake logger.
 */
namespace RENVINIX.Atlas.Tests.Api;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Sessions;

public class EventDataProviderTests
{
    private readonly Fake<ISessionService> sessionService = Fake<ISessionService>.Create();
    private readonly EventDataProvider provider;

    public EventDataProviderTests()
    {
        this.provider = new EventDataProvider(this.sessionService.Object, Fake<ILogger>.Create().Object);
    }

    [Fact]
    public void LoadedSessionEventsAreCachedOnceWithUniqueTimestampsAndSplitNames()
    {
        var processed = 0;
        this.provider.SessionEventDataProcessed += (_, _) => processed++;

        // Two identical events at 100 and a third event at 100: the repeat is dropped and the
        // other event moves to 101, which gives 100, 101, 300.
        var session = new LoadedSession(
            this.sessionService,
            new TestEvent(100, "E1:Overheat", formattedData: "95"),
            new TestEvent(100, "E1:Overheat", formattedData: "95"),
            new TestEvent(100, "Pit [in]"),
            new TestEvent(300, "Plain"));

        var events = this.provider.GetSortedEventDataForCompositeSession(session.Key);

        // Processing is reported once for the whole session, not once per event.
        Assert.Equal(1, processed);
        Assert.Equal(new long[] { 100, 101, 300 }, events.Select(e => e.UniqueTimestamp));
        // The text before the colon is the id and the text after it is the display text;
        // formattedData becomes the status.
        Assert.Equal(("E1", "Overheat", "95"), (events[0].DisplayId, events[0].DisplayText, events[0].Status));
        // A bracketed suffix ends the id, so "Pit [in]" gives Pit.
        Assert.Equal("Pit", events[1].DisplayId);
        // Without a separator the id is empty and the whole description is the display text.
        Assert.Equal(("", "Plain"), (events[2].DisplayId, events[2].DisplayText));
    }

    [Fact]
    public void RangeQueryReturnsOnlyEventsInsideTheInclusiveRange()
    {
        var session = new LoadedSession(
            this.sessionService,
            new TestEvent(10, "A"),
            new TestEvent(20, "B"),
            new TestEvent(30, "C"));

        // Both ends are inclusive, so 10 to 20 returns A and B. A range between events (21 to 29)
        // or after the last event returns nothing.
        Assert.Equal(new[] { "B" }, this.provider.GetSortedEventDataForCompositeSession(session.Key, 15, 25).Select(e => e.DisplayText));
        Assert.Equal(new[] { "A", "B" }, this.provider.GetSortedEventDataForCompositeSession(session.Key, 10, 20).Select(e => e.DisplayText));
        Assert.Empty(this.provider.GetSortedEventDataForCompositeSession(session.Key, 21, 29));
        Assert.Empty(this.provider.GetSortedEventDataForCompositeSession(session.Key, 31, 40));
    }

    [Fact]
    public void LiveEventIsAddedAndReportedUnlessAlreadyCached()
    {
        var session = new LoadedSession(this.sessionService, new TestEvent(10, "A"));
        var updates = new List<SessionEventItem>();
        this.provider.SessionEventDataUpdated += (_, e) => updates.Add(e.NewEventItem);

        // A live event equal to a cached one adds nothing and is not reported. The one at 5 is
        // reported and sorts before A.
        session.Controller.Raise("EventDataAdded", session.Controller.Object, new SessionEventDataEventArgs(null, new TestEvent(10, "A")));
        session.Controller.Raise("EventDataAdded", session.Controller.Object, new SessionEventDataEventArgs(null, new TestEvent(5, "B")));

        Assert.Equal(new[] { "B" }, updates.Select(e => e.DisplayText));
        Assert.Equal(new[] { "B", "A" }, this.provider.GetSortedEventDataForCompositeSession(session.Key).Select(e => e.DisplayText));
    }
}
