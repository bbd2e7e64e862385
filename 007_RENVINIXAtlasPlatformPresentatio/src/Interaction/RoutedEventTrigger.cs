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
                // The handler is added for this routed event itself, as its name alone can match
                // a plain event or another owner's routed event. Setting null clears it.
                this.RemoveRoutedEventHandler();
                this.routedEvent = value;
                this.AddRoutedEventHandler();
            }
        }

        /// <summary>
        /// No name is given to the base trigger, so it subscribes nothing itself.
        /// </summary>
        protected override string GetEventName()
        {
            return null;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AddRoutedEventHandler();
        }

        protected override void OnDetaching()
        {
            this.RemoveRoutedEventHandler();
            base.OnDetaching();
        }

        private void AddRoutedEventHandler()
        {
            if (this.routedEvent != null)
            {
                (this.AssociatedObject as IInputElement)?.AddHandler(this.routedEvent, new RoutedEventHandler(this.OnRoutedEvent));
            }
        }

        private void RemoveRoutedEventHandler()
        {
            if (this.routedEvent != null)
            {
                (this.AssociatedObject as IInputElement)?.RemoveHandler(this.routedEvent, new RoutedEventHandler(this.OnRoutedEvent));
            }
        }

        private void OnRoutedEvent(object sender, RoutedEventArgs eventArgs)
        {
            this.OnEvent(eventArgs);
        }
    }
}
