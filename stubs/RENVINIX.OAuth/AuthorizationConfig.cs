// Stands in for the outside library RENVINIX.OAuth (AuthorizationConfig): plain stand-in.
namespace RENVINIX.OAuth
{
    using System;

    /// <summary>Where and as whom to sign in.</summary>
    public sealed class AuthorizationConfig
    {
        public string ClientId { get; set; }

        public Uri AuthorizeUri { get; set; }

        public Uri TokenUri { get; set; }

        public Uri LogoutUri { get; set; }

        public string Scope { get; set; }
    }
}
