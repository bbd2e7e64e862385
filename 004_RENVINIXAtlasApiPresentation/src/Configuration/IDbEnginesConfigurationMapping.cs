using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Presentation.Configuration
{
    /// <summary>
    /// uses the IDbEngine type to define which view can be shown in the "Databases" configuration tab
    /// 
    /// This allows the loading of the database engines both internally and externally even though they need different views.
    /// </summary>
    public interface IDbEnginesConfigurationMapping
    {
        /// <summary>
        /// Returns the name of the view to show in the Databases configuration tab for this engine.
        /// </summary>
        string GetConfigurationViewName(IDbEngine dbEngine);
    }
}
