using System;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Names the display or page whose active state changed; the scope identity is null when none is active.
    /// </summary>
    public sealed class ScopeIdentityEventArgs : EventArgs
    {
        public ScopeIdentityEventArgs(IScopeIdentity scopeIdentity)
        {
            ScopeIdentity = scopeIdentity;
        }

        public IScopeIdentity ScopeIdentity { get; }
    }
}
