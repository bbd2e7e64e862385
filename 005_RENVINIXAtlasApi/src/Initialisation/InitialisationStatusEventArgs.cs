/*
 * Event data carrying one settable status message string.
 */
using System;

namespace RENVINIX.Atlas.Api.Initialisation
{
    public class InitialisationStatusEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
