using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interaction
{
    /// <summary>
    /// Allows a trigger to be set based on a routed event
    /// </summary>
    public class RoutedEventTrigger : Microsoft.Xaml.Behaviors.EventTrigger
    {
        private RoutedEvent routedEvent;

        /// <summary>
        /// Gets or sets the routed event to trigger on
        /// </summary>
        public RoutedEvent RoutedEvent
        {
            get
            {
                return this.routedEvent;
            }

            set
            {
                this.routedEvent = value;
                // The base trigger subscribes by event name, so only the Name is passed on.
                // Setting null clears it.
                this.EventName = value != null ? value.Name : null;
            }
        }
    }
}
