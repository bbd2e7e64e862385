/*
 * A ScopeIdentity stays findable and removable in a HashSet after both identity strings change, so
 * its hash code cannot depend on them.
 */
namespace RENVINIX.Atlas.Tests.Api.Core;

using RENVINIX.Atlas.Api.Core;

public class ScopeIdentityTests
{
    [Fact]
    public void SetMemberIsStillFoundAfterItsIdentitiesChange()
    {
        var scope = new ScopeIdentity("display", "page");
        var set = new HashSet<ScopeIdentity> { scope };

        scope.Identity = "renamed display";
        scope.ParentIdentity = "other page";

        Assert.Contains(scope, set);
        Assert.True(set.Remove(scope));
    }
}
