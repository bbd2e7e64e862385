/*
 * Lists the compare mode choices, each with a Description attribute that holds its display text.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Platform.Configuration;

public enum CompareModeSettings
{
    [Description("Default data")]
    DefaultData,
    [Description("Primary session")]
    PrimarySession,
    [Description("User defined")]
    UserDefined,
    [Description("Silent")]
    Silent
}
