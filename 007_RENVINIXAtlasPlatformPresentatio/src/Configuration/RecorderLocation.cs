using System.ComponentModel;
using System.Xml.Serialization;
using RENVINIX.Atlas.Api.Presentation.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;

public enum RecorderLocation
{
    /// <summary>
    /// Descriptions match the member names, so renaming a member also changes the text shown for
    /// it.
    /// </summary>
    [Description("LocalConfiguration")]
    LocalConfiguration,
    [Description("Workbook")]
    Workbook,
}
