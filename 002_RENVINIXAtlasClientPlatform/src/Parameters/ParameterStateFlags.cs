using System;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// State flags of the parameter
    /// </summary>
    [Flags]
    public enum ParameterStateFlags
    {
        /// <summary>
        /// Values are distinct bits, so states combine: Active | Visible is 5.
        /// </summary>
        Active = 1,
        Primary = 2,
        Visible = 4,
        SampleMode = 8,
        Hidden = 16
    }
}
