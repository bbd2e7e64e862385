/*
 * Checks the event and error definition providers. These follow composite session containers
 * through signals on a test bus and through change events the containers raise. Each container is
 * a fake whose primary composite session answers fixed definition lists. A test either announces
 * the container by signal or lists it in the session service before building the provider. It then
 * raises the container's change event and reads the grouped definitions. All containers share one
 * identifier, so the removal signal names the container that was added.
 */
namespace RENVINIX.Atlas.Tests.Api;

using System.Collections.Immutable;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Signals;

public class DefinitionProviderTests
{
    private readonly TestSignalBus signalBus = new();
    /// <summary>
    /// The session service starts with no containers, so in the first test the provider learns of
    /// the container only through the added signal.
    /// </summary>
    private readonly Fake<ISessionService> sessionService = Fake<ISessionService>.Create()
        .Answer("CompositeSessionContainerControllers", new List<ICompositeSessionContainerController>());

    private static IEventDefinition EventDefinition(int id, string group, string description) =>
        Fake<IEventDefinition>.Create().Answer("EventDefinitionId", id).Answer("GroupName", group).Answer("Description", description).Object;

    private static IErrorDefinition ErrorDefinition(string group, string description, string key) =>
        Fake<IErrorDefinition>.Create().Answer("Group", group).Answer("Description", description).Answer("UniqueErrorDefinitionFilterKey", key).Object;

    private readonly CompositeSessionContainerIdentifier containerIdentifier = CompositeSessionContainerIdentifier.NewIdentifier();

    /// <summary>
    /// Every container built here carries the shared identifier. Its primary session answers the
    /// given events and an immutable list of the given errors.
    /// </summary>
    private Fake<ICompositeSessionContainerController> Container(IReadOnlyList<IEventDefinition> events, params IErrorDefinition[] errors)
    {
        var primary = Fake<ICompositeSessionController>.Create().Answer("EventDefinitions", events).Answer("ErrorDefinitions", ImmutableList.Create(errors));
        return Fake<ICompositeSessionContainerController>.Create()
            .Answer("InstanceIdentifier", this.containerIdentifier)
            .Answer("PrimaryCompositeSession", primary.Object);
    }

    [Fact]
    public void EventDefinitionsOfAddedContainersAreGroupedByApplicationGroup()
    {
        using var provider = new EventDefinitionProvider(this.signalBus, this.sessionService.Object);
        var changed = 0;
        provider.EventDefinitionsChanged += (_, _) => changed++;

        var container = Container(
            new[] { EventDefinition(1, "Engine", "E1:Overheat"), EventDefinition(2, "Engine", "E2 [oil]"), EventDefinition(3, "Gearbox", "G1:Shift") });
        // The container is announced first and then raises its own change, and the provider's
        // change event fires once over the two steps.
        this.signalBus.Send(new CompositeSessionContainerAdded(new CompositeSessionContainerControllerEventArgs(container.Object)));
        container.Raise("EventDefinitionsChanged", container.Object, new CompositeSessionContainerControllerEventArgs(container.Object));

        Assert.Equal(1, changed);
        // The id is the text before the colon or the bracket: "E1:Overheat" gives E1 and "E2
        // [oil]" gives E2.
        Assert.Equal(new[] { "E1", "E2" }, provider.GetAllIdsForApplicationGroup("Engine").OrderBy(id => id));
        // An unknown group gives null, not an empty list.
        Assert.Null(provider.GetAllIdsForApplicationGroup("Unknown"));
        // All definitions are keyed by their numeric id, across groups.
        Assert.Equal(new[] { 1, 2, 3 }, provider.GetAllEventDefinitions().Keys.OrderBy(k => k));

        this.signalBus.Send(new CompositeSessionContainerRemoved(new CompositeSessionContainerControllerRemovedEventArgs(this.containerIdentifier, 1, "A")));
        // After the removal signal for the same identifier, no handler is left on the container's
        // event, so later changes cannot reach the provider.
        Assert.Equal(0, container.HandlerCount("EventDefinitionsChanged"));
    }

    [Fact]
    public void ErrorDefinitionsOfLoadedContainersAreMergedWithoutDuplicates()
    {
        var container = Container(
            Array.Empty<IEventDefinition>(),
            ErrorDefinition("Engine", "Overheat", "k1"), ErrorDefinition("Engine", "Low oil", "k2"));
        // The container is listed before the provider is built, so the error provider has to pick
        // it up during construction, with no added signal.
        this.sessionService.Answer("CompositeSessionContainerControllers", new List<ICompositeSessionContainerController> { container.Object });

        using var provider = new ErrorDefinitionProvider(this.signalBus, this.sessionService.Object);
        // The session is swapped after construction. It now answers a second k1 definition and a
        // new Brakes error.
        container.Answer("PrimaryCompositeSession", Fake<ICompositeSessionController>.Create()
            .Answer("ErrorDefinitions", ImmutableList.Create(ErrorDefinition("Engine", "Overheat again", "k1"), ErrorDefinition("Brakes", "Wear", "k3"))).Object);
        container.Raise("ErrorDefinitionsChanged", container.Object, new CompositeSessionContainerControllerEventArgs(container.Object));

        // Engine keeps "Overheat" for k1, so a definition whose key is already known is not taken
        // again. "Low oil", missing from the new list, stays.
        Assert.Equal(new[] { "Overheat", "Low oil" }, provider.GetAllIdsForApplicationGroup("Engine"));
        // Errors are grouped by group name, and Brakes joins from the changed list.
        Assert.Equal(new[] { "Brakes", "Engine" }, provider.GetAllErrorDefinitions().Keys.OrderBy(k => k));
    }
}
