namespace RENVINIX.Atlas.Api
{
    using System;

    /// <summary>
    /// Constant values for the application.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// A property bag key under the application Plugins category.
        /// </summary>
        public const string PluginsConfigurationCategory = "Plugins";

        /// <summary>
        /// A property bag key under the recorder configuration to store the session details, which includes the SessionDetailConfiguration.
        /// </summary>
        public const string SessionDetailsTag = "Session Details";

        /// <summary>
        /// A property bag key under the recorder configuration to store the list of functions, which includes the FunctionsFileNameConfiguration.
        /// </summary>
        public const string FunctionsTag = "Functions";

        /// <summary>
        /// Data Connection Data Source Type identifier.
        /// </summary>
        public static readonly Guid DataConnectionDataSourceTypeId = new Guid("{C7D11745-D8E6-4F41-882B-E7FC518F4C3A}");

        /// <summary>
        /// Folder Data Source Type identifier.
        /// </summary>
        public static readonly Guid FolderDataSourceTypeId = new Guid("{A593D99A-403E-48DB-99A5-FB58C75520F5}");

        /// <summary>
        /// Keys for recorder setting details.
        /// </summary>
        public static class RecorderSettingDetails
        {
            /// <summary>
            /// Key for the session identifier text.
            /// </summary>
            public const string SessionIdentifierText = "SessionIdentifierText";

            /// <summary>
            /// Key for the identifier.
            /// </summary>
            public const string Id = "Id";

            /// <summary>
            /// Key for the recorder type.
            /// </summary>
            public const string Type = "Type";

            /// <summary>
            /// Key for the name.
            /// </summary>
            public const string Name = "Name";

            /// <summary>
            /// Key for the index.
            /// </summary>
            public const string Index = "Index";

            /// <summary>
            /// Key for the recorder color.
            /// </summary>
            public const string RecorderColor = "RecorderColor";

            /// <summary>
            /// Key for indicating if recorder should be promote to primary.
            /// </summary>
            public const string PromoteToPrimary = "PromoteToPrimary";

            /// <summary>
            /// Key for the database engine.
            /// </summary>
            public const string DbEngine = "DbEngine";

            /// <summary>
            /// Key for the data source.
            /// </summary>
            public const string DataSource = "DataSource";

            /// <summary>
            /// Key for the export folder.
            /// </summary>
            public const string ExportFolder = "ExportFolder";
        }
    }
}
