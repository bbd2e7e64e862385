// Stands in for the Microsoft.Xaml.Behaviors namespace (WPF behaviours library): working replacement.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A collection of attachable objects that attaches its items to the element the collection is
    /// attached to, and attaches or detaches items as they are added or removed.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private List<T> snapshot = new List<T>();
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += this.OnCollectionChanged;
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
                throw new InvalidOperationException("The collection is already attached to another element.");
            }

            // Unlike the library, this stub sets the element even in design mode; the library
            // leaves it unset there unless Interaction.ShouldRunInDesignMode is true.
            this.WritePreamble();
            this.associatedObject = dependencyObject;
            this.WritePostscript();

            foreach (var item in this)
            {
                item.Attach(dependencyObject);
            }

            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();

            foreach (var item in this)
            {
                item.Detach();
            }

            this.WritePreamble();
            this.associatedObject = null;
            this.WritePostscript();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var current = this.ToList();

            if (current.Distinct().Count() != current.Count)
            {
                throw new InvalidOperationException("An item cannot be added to the collection twice.");
            }

            foreach (var removed in this.snapshot.Where(item => !current.Contains(item)))
            {
                if (this.associatedObject != null)
                {
                    removed.Detach();
                }
            }

            foreach (var added in current.Where(item => !this.snapshot.Contains(item)))
            {
                if (this.associatedObject != null)
                {
                    added.Attach(this.associatedObject);
                }
            }

            this.snapshot = current;
        }
    }
}
