// Stands in for the Microsoft.Xaml.Behaviors namespace (WPF behaviours library): working replacement.
using System;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Runs its actions when something happens on the element it is attached to.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachableObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase(Type associatedType)
            : base(associatedType)
        {
            // Held as a dependency property value, so the actions share this trigger's context.
            this.SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)this.GetValue(ActionsProperty);

        /// <summary>
        /// The actions follow the trigger onto its element and off it.
        /// </summary>
        internal override void OnAssociatedObjectChanged(DependencyObject dependencyObject)
        {
            if (dependencyObject != null)
            {
                this.Actions.Attach(dependencyObject);
            }
            else
            {
                this.Actions.Detach();
            }
        }

        /// <summary>
        /// Runs every enabled action, in order, with the given parameter.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in this.Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>
    /// A trigger for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class TriggerBase<T> : TriggerBase
        where T : DependencyObject
    {
        protected TriggerBase()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// The triggers attached to one element.
    /// </summary>
    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }
}
