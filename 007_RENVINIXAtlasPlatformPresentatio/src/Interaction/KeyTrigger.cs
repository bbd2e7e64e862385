/*
 * Passes only the first event raised by the base key trigger on to its actions. Every later event
 * is dropped, because the flag is never reset.
 */
using System;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interaction
{
    public class KeyTrigger : Microsoft.Xaml.Behaviors.Input.KeyTrigger
    {
        private bool initialised;

        protected override void OnEvent(EventArgs eventArgs)
        {
            if (!this.initialised)
            {
                this.initialised = true;
                base.OnEvent(eventArgs);
            }
        }
    }
}
