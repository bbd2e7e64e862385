/*
 * Three update rate levels, Low, Medium and High, each labelled by a matching Description
 * attribute.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using RENVINIX.Atlas.Api.Presentation.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;

public enum UpdateRateLevel
{
    [Description("Low")]
    Low,
    [Description("Medium")]
    Medium,
    [Description("High")]
    High
}
