// Stands in for the outside library RENVINIX.OAuth (OAuthAccessToken): plain stand-in.
namespace RENVINIX.OAuth
{
    using System;

    /// <summary>The outcome of a sign-in.</summary>
    public sealed class OAuthAccessToken
    {
        public OAuthAccessToken(string token, DateTime expires, string scope, string refreshToken)
        {
            this.Token = token;
            this.Expires = expires;
            this.Scope = scope;
            this.RefreshToken = refreshToken;
        }

        public string Token { get; }

        public DateTime Expires { get; }

        public string Scope { get; }

        public string RefreshToken { get; }
    }
}
