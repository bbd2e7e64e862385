// Stands in for the Microsoft.Xaml.Behaviors namespace (WPF behaviours library): working replacement.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Runs its actions when something happens on the element it is attached to.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal TriggerBase(Type associatedType)
        {
            this.associatedType = associatedType;
            // Held as a dependency property value, so the actions share this trigger's context.
            this.SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)this.GetValue(ActionsProperty);

        protected Type AssociatedObjectTypeConstraint => this.associatedType;

        protected DependencyObject AssociatedObject
        {
            get
            {
                this.ReadPreamble();
                return this.associatedObject;
            }
        }

        DependencyObject IAttachedObject.AssociatedObject => this.AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.associatedObject)
            {
                return;
            }

            if (this.associatedObject != null)
            {
                throw new InvalidOperationException("The trigger is already attached to another element.");
            }

            if (dependencyObject != null && !this.associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"{this.GetType().Name} cannot be attached to {dependencyObject.GetType().Name}; it needs {this.associatedType.Name}.");
            }

            this.WritePreamble();
            this.associatedObject = dependencyObject;
            this.WritePostscript();

            this.Actions.Attach(dependencyObject);
            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();

            this.WritePreamble();
            this.associatedObject = null;
            this.WritePostscript();

            this.Actions.Detach();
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

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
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
