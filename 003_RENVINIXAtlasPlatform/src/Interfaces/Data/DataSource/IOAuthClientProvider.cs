using RENVINIX.OAuth;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.DataSource
{
    /// <summary>
    /// RENVINIX Integration: Provides an OAuthClient for AtlasService openID connect authorisation.
    /// </summary>
    interface IOAuthClientProvider
    {
        /// <summary>
        /// Client used to authorise calls to the service through OpenID Connect.
        /// </summary>
        IOAuthClient OAuthClient { get; }
    }
}
