namespace RENVINIX.Atlas.Platform.RTA
{
    public static class RTAConstants
    {
        /// <summary>
        /// The name of the atlas online license option that enables RTA's connection to the RTA Data Service.
        /// </summary>
        public const string RTADataServiceConnectionsLicenseOptionName = "RTA Data Service Connections";
    }
}
