// Stands in for the Microsoft.Xaml.Behaviors namespace (WPF behaviours library): working replacement.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// What behaviours, triggers and actions share: attached to one element of their type at a
    /// time, and freezables, so bindings on their properties see that element's data context.
    /// </summary>
    public abstract class AttachableObject : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal AttachableObject(Type associatedType)
        {
            this.associatedType = associatedType;
        }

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
                throw new InvalidOperationException($"{this.GetType().Name} is already attached to another element.");
            }

            if (dependencyObject != null && !this.associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"{this.GetType().Name} cannot be attached to {dependencyObject.GetType().Name}; it needs {this.associatedType.Name}.");
            }

            this.WritePreamble();
            this.associatedObject = dependencyObject;
            this.WritePostscript();

            this.OnAssociatedObjectChanged(dependencyObject);
            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();

            this.WritePreamble();
            this.associatedObject = null;
            this.WritePostscript();

            this.OnAssociatedObjectChanged(null);
        }

        /// <summary>
        /// Runs once the element is set or cleared, before OnAttached and after OnDetaching.
        /// </summary>
        internal virtual void OnAssociatedObjectChanged(DependencyObject dependencyObject)
        {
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
}
