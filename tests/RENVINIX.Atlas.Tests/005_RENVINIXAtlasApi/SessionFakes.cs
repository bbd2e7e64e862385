/*
 * Supplies an event type and a loaded-session helper for tests. LoadedSession fakes a composite
 * session controller with one event definition, whose event-data request returns the events it was
 * given. It then raises the session service's CompositeSessionLoaded before the controller's
 * EventsSynchronized, so a handler attached to the controller while it handles the load also hears
 * the synchronisation.
 */
namespace RENVINIX.Atlas.Tests.Api;

using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

/// <summary>
/// An event as the session controllers report it.
/// </summary>
public sealed class TestEvent : IEventData
{
    /// <summary>
    /// formattedData is params, so callers can list the formatted fields after the group and
    /// priority. When none are given it is an empty array.
    /// </summary>
    public TestEvent(long timestamp, string name, string group = "Engine", EventPriority priority = EventPriority.High, params string[] formattedData)
    {
        this.Timestamp = timestamp;
        this.Name = name;
        this.GroupName = group;
        this.Priority = priority;
        this.FormattedData = formattedData;
    }

    /// <summary>
    /// Every event has no numeric data, definition key 1 and the same epoch. Key 1 matches the
    /// EventDefinitionId of the one definition LoadedSession registers.
    /// </summary>
    public IEnumerable<double> Data => Array.Empty<double>();

    public int DefinitionKey => 1;

    public IEnumerable<string> FormattedData { get; }

    public string GroupName { get; }

    public Guid Id { get; } = Guid.NewGuid();

    public string Name { get; }

    public EventPriority Priority { get; }

    public string StatusText { get; set; }

    public long Timestamp { get; }

    public DateTime SessionEpoch => new(2024, 1, 1);

    /// <summary>
    /// Events are ordered by timestamp only, so two events at the same time compare as equal
    /// whatever their names.
    /// </summary>
    public int CompareTo(IEventData other) => this.Timestamp.CompareTo(other.Timestamp);
}

/// <summary>
/// A loaded composite session whose controller hands out the given events.
/// </summary>
public sealed class LoadedSession
{
    public LoadedSession(Fake<ISessionService> sessionService, params IEventData[] events)
    {
        // An Engine definition with id 1, described as E1:Overheat, which a TestEvent's
        // DefinitionKey points to.
        var definition = Fake<IEventDefinition>.Create().Answer("GroupName", "Engine").Answer("Description", "E1:Overheat").Answer("EventDefinitionId", 1);
        var result = Fake<IEventDataResult>.Create().Answer("Data", events);
        // The Key answer reads this.Key, which property initialisers set before the constructor
        // body runs, so the controller and LoadedSession.Key agree.
        this.Controller = Fake<ICompositeSessionController>.Create()
            .Answer("Key", this.Key)
            .Answer("Identifier", "Session 1")
            .Answer("EventDefinitions", new List<IEventDefinition> { definition.Object })
            .Answer("GetEventDataAsync", _ => Task.FromResult(result.Object));

        // Handlers on the session service receive the real controller object from the fake, with
        // null as the second argument.
        sessionService.Raise("CompositeSessionLoaded", sessionService.Object, new CompositeSessionControllerEventArgs(this.Controller.Object, null));
        // The controller reports its events once they are synchronised.
        this.Controller.Raise("EventsSynchronized", this.Controller.Object, EventArgs.Empty);
    }

    public CompositeSessionKey Key { get; } = CompositeSessionKey.NewKey();

    public Fake<ICompositeSessionController> Controller { get; }
}
