// Stands in for the Microsoft.Xaml.Behaviors namespace (WPF behaviours library): working replacement.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// An object that can be attached to one element at a time.
    /// </summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
