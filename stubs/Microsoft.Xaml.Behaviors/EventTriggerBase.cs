// Stands in for the Microsoft.Xaml.Behaviors namespace (WPF behaviours library): working replacement.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A trigger that listens to a named event of the element it is attached to. The name is
    /// looked up first as a CLR event of the element, then as a routed event of that name.
    /// </summary>
    public abstract class EventTriggerBase : TriggerBase
    {
        private static readonly MethodInfo OnEventImplMethod =
            typeof(EventTriggerBase).GetMethod(nameof(OnEventImpl), BindingFlags.Instance | BindingFlags.NonPublic);

        private object subscribedSource;
        private EventInfo subscribedEvent;
        private RoutedEvent subscribedRoutedEvent;
        private Delegate handler;

        internal EventTriggerBase(Type sourceTypeConstraint)
            : base(typeof(DependencyObject))
        {
            this.SourceTypeConstraint = sourceTypeConstraint;
        }

        protected Type SourceTypeConstraint { get; }

        /// <summary>
        /// The object whose event is listened to: the element this trigger is attached to.
        /// </summary>
        public object Source => this.AssociatedObject;

        protected abstract string GetEventName();

        /// <summary>
        /// Called when the event is raised; runs the actions with the event's arguments.
        /// </summary>
        protected virtual void OnEvent(EventArgs eventArgs)
        {
            this.InvokeActions(eventArgs);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.Subscribe(this.AssociatedObject, this.GetEventName());
        }

        protected override void OnDetaching()
        {
            this.Unsubscribe();
            base.OnDetaching();
        }

        /// <summary>
        /// Moves the subscription to the new event name when the trigger is already attached.
        /// </summary>
        protected void OnEventNameChanged(string oldEventName, string newEventName)
        {
            if (this.AssociatedObject == null)
            {
                return;
            }

            this.Unsubscribe();
            this.Subscribe(this.AssociatedObject, newEventName);
        }

        private void Subscribe(object source, string eventName)
        {
            if (source == null || string.IsNullOrEmpty(eventName))
            {
                return;
            }

            if (!this.SourceTypeConstraint.IsInstanceOfType(source))
            {
                throw new InvalidOperationException($"{this.GetType().Name} needs a source of type {this.SourceTypeConstraint.Name}, not {source.GetType().Name}.");
            }

            var eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo != null)
            {
                var invoke = eventInfo.EventHandlerType.GetMethod("Invoke");
                var parameters = invoke.GetParameters();
                if (parameters.Length != 2 || !typeof(EventArgs).IsAssignableFrom(parameters[1].ParameterType))
                {
                    throw new ArgumentException($"The event {eventName} does not have an (object, EventArgs) signature.");
                }

                this.handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventImplMethod);
                eventInfo.AddEventHandler(source, this.handler);
                this.subscribedEvent = eventInfo;
                this.subscribedSource = source;
                return;
            }

            var routedEvent = EventManager.GetRoutedEvents().FirstOrDefault(r => r.Name == eventName);
            if (routedEvent != null && source is UIElement element)
            {
                this.handler = new RoutedEventHandler(this.OnEventImpl);
                element.AddHandler(routedEvent, this.handler);
                this.subscribedRoutedEvent = routedEvent;
                this.subscribedSource = source;
                return;
            }

            throw new ArgumentException($"{source.GetType().Name} has no event named {eventName}.");
        }

        private void Unsubscribe()
        {
            if (this.subscribedSource == null)
            {
                return;
            }

            if (this.subscribedEvent != null)
            {
                this.subscribedEvent.RemoveEventHandler(this.subscribedSource, this.handler);
            }
            else if (this.subscribedRoutedEvent != null)
            {
                ((UIElement)this.subscribedSource).RemoveHandler(this.subscribedRoutedEvent, this.handler);
            }

            this.subscribedSource = null;
            this.subscribedEvent = null;
            this.subscribedRoutedEvent = null;
            this.handler = null;
        }

        private void OnEventImpl(object sender, EventArgs eventArgs)
        {
            this.OnEvent(eventArgs);
        }
    }

    /// <summary>
    /// An event trigger whose source is of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class EventTriggerBase<T> : EventTriggerBase
        where T : class
    {
        protected EventTriggerBase()
            : base(typeof(T))
        {
        }

        public new T Source => (T)base.Source;
    }

    /// <summary>
    /// Runs its actions when the named event (Loaded by default) is raised.
    /// </summary>
    public class EventTrigger : EventTriggerBase<object>
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger),
                new FrameworkPropertyMetadata("Loaded", OnEventNameChanged));

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            this.EventName = eventName;
        }

        public string EventName
        {
            get { return (string)this.GetValue(EventNameProperty); }
            set { this.SetValue(EventNameProperty, value); }
        }

        protected override string GetEventName()
        {
            return this.EventName;
        }

        private static void OnEventNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((EventTrigger)sender).OnEventNameChanged((string)args.OldValue, (string)args.NewValue);
        }
    }
}
