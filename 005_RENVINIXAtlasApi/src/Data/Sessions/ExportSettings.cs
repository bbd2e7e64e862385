using System.Collections.Generic;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// The settings to be used when exporting a session.
    /// </summary>
    public struct ExportSettings
    {
        /// <summary>
        /// ConnectionString of source OCS database file.
        /// Must be provided for SQLite export function.
        /// </summary>
        public string ConnectionStringFrom { get; set; }

        /// <summary>
        /// ConnectionString of destination OCS database file.
        /// Not required if <see cref="FilePath" /> and some file format specific properties are provided.
        /// </summary>
        public string ConnectionStringTo { get; set; }

        /// <summary>
        /// Session key of session to be exported
        /// </summary>
        public SessionKey SessionKey { get; set; }

        /// <summary>
        /// Output file path for file formats, not required for db formats (ie OCS SQLite)
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Optional whilelist of parameter identifiers  to which to export. If not provided all parameteres will be exported to destination.
        /// </summary>
        public IReadOnlyList<string> ParametersToExport { get; set; }

        /// <summary>
        /// Optional whilelist of lap numbers to which to export. If not provided all laps will be exported to destination.
        /// </summary>
        public IReadOnlyList<int> LapsToExport { get; set; }

        /// <summary>
        /// Optional start time of data to export, plus offset for start of stint truncation when callingExportSessionToRENVINIXFile(including LapsToExport).
        /// </summary>
        public long? CustomStartTime { get; set; }

        /// <summary>
        /// Optional end time of data to export, plus offset for end of stint truncation when callingExportSessionToRENVINIXFile(including LapsToExport).
        /// </summary>
        public long? CustomEndTime { get; set; }

        /// <summary>
        /// Whether or not to export Events. Default: false
        /// </summary>
        public bool ExportEvents { get; set; }

        /// <summary>
        /// Whether or not to export Session Errors.  Default: false
        /// </summary>
        public bool ExportErrors { get; set; }

        /// <summary>
        /// Whether or not to export Session Markers.  Default: false
        /// </summary>
        public bool ExportMarkers { get; set; }

        /// <summary>
        /// Whether or not to export Session Constants.  Default: false
        /// </summary>
        public bool ExportSessionConstants { get; set; }

        /// <summary>
        /// The Consortium Id used as Vehicle Id in various exports.
        /// </summary>
        public uint ConsortiumId { get; set; }

        /// <summary>
        /// The Session Identifier used in various exports.
        /// </summary>
        public string SessionIdentifier { get; set; }
    }
}
