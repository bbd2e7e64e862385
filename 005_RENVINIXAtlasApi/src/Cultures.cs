namespace RENVINIX.Atlas.Api
{
    using System.Globalization;

    /// <summary>
    /// Cultures used in Atlas Apps
    /// </summary>
    public static class Cultures
    {
        /// <summary>
        /// Sets all of the default cultures to the Atlas 10 default culture.
        /// </summary>
        public static void SetDefaultCultures()
        {
            // Atlas10Default and Atlas10UI alias Atlas9. Static initializers run top to bottom, so
            // reordering those fields would make the aliases null.
            CultureInfo.DefaultThreadCurrentCulture = Atlas10Default;
            CultureInfo.DefaultThreadCurrentUICulture = Atlas10UI;
        }

        /// <summary>
        /// Atlas 9 culture
        /// </summary>
        public static readonly CultureInfo Atlas9 = new CultureInfo("en-GB", false);

        /// <summary>
        /// Atlas 10 default thread culture
        /// </summary>
        public static readonly CultureInfo Atlas10Default = Cultures.Atlas9;

        /// <summary>
        /// Atlas 10 UI thread culture
        /// </summary>
        public static readonly CultureInfo Atlas10UI = Cultures.Atlas10Default;
    }
}
