/*
 * Tests filter groups and configurations: a group built from raw values must come out distinct,
 * ordered by the kind of value it holds and capped in size, and a configuration must pass a
 * session only when its attributes match the selected items. The Group helper gives every item the
 * group's own name as its second argument.
 */
namespace RENVINIX.Atlas.Tests.Api;

using RENVINIX.Atlas.Api.Filter;

public class FilterTests
{
    private static FilterGroup Group(string name, params string[] values) =>
        new(name, values.Select(v => new FilterItem(v, name)));

    [Fact]
    public void GroupItemsAreDistinctSortedByTheGroupsValueTypeAndCapped()
    {
        // StartTime sorts as numbers. The values 100, 2, 10, 2 lose the duplicate 2 and become 2,
        // 10, 100, not the text order 10, 100, 2.
        Assert.Equal(new[] { "2", "10", "100" }, Group("StartTime", "100", "2", "10", "2").Select(i => i.Name));
        Assert.Equal(new[] { "1", "2", "10" }, Group("State", "10", "2", "1").Select(i => i.Name));
        // Dates sort as dates, so 12/31/2019 comes first even though it is greater as text.
        Assert.Equal(new[] { "12/31/2019", "01/02/2020" }, Group("Date of recording", "01/02/2020", "12/31/2019").Select(i => i.Name));
        Assert.Equal(new[] { "9", "10", "Zeta" }, Group("Custom", "Zeta", "10", "9").Select(i => i.Name));
        // A blank value is listed as (UNSPECIFIED).
        Assert.Equal("(UNSPECIFIED)", Group("Driver", " ").Single().Name);
        Assert.Equal("Start Time", Group("StartTime").DisplayName);
        Assert.Equal("Driver", Group("Driver").DisplayName);

        // MaxFilterItems is static, so it is restored in finally to keep the cap of 2 away from
        // other tests.
        var previous = FilterGroup.MaxFilterItems;
        FilterGroup.MaxFilterItems = 2;
        try
        {
            // The cap applies after sorting: c, b, a keeps a and b.
            Assert.Equal(new[] { "a", "b" }, Group("Driver", "c", "b", "a").Select(i => i.Name));
        }
        finally
        {
            FilterGroup.MaxFilterItems = previous;
        }
    }

    [Fact]
    public void SelectedItemsDecideWhichSessionsPassAndClonesKeepTheSelection()
    {
        var drivers = Group("Driver", "Alice", "Bob");
        drivers["Bob"].Select();
        var configuration = new FilterConfiguration(new[] { drivers, Group("Circuit", "Monza") }, "", "", System.ComponentModel.ListSortDirection.Ascending);

        var bob = new ItemInfo("Bob's run") { Attributes = { new ItemInfoAttribute("Driver", "Bob"), new ItemInfoAttribute("Circuit", "Monza") } };
        var alice = new ItemInfo("Alice's run") { Attributes = { new ItemInfoAttribute("Driver", "Alice") } };

        // Bob passes on his selected Driver. Circuit has nothing selected and does not stop him.
        Assert.True(configuration.IsItemInfoOn(bob));
        Assert.False(configuration.IsItemInfoOn(alice));

        // The clone's items are separate from the original's. Unselecting Bob in the clone leaves
        // the original selected, and the clone reports IsEmpty.
        var clone = drivers.Clone();
        clone["Bob"].Unselect();
        Assert.True(drivers["Bob"].Selected);
        Assert.True(clone.IsEmpty);
    }
}
