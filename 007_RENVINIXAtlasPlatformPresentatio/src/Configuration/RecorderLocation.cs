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
    /// <summary>
    /// The name the workbook settings use for the local configuration.
    /// </summary>
    [Description("LocalConfiguration")]
    Local = LocalConfiguration,
}
