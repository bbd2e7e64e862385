/*
 * A generic base that lets a behaviour be switched on from a Style setter. A derived class passes
 * itself as TBehavior. Setting the IsEnabledForStyle attached property to true adds a new
 * TBehavior to the element's Interaction behaviours, and setting it to false removes that
 * instance.
 */
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public class StyleAttachableBehavior<TComponent, TBehavior> : Behavior<TComponent>
        where TComponent : DependencyObject
        where TBehavior : StyleAttachableBehavior<TComponent, TBehavior>, new()
    {
        /// <summary>
        /// Declared on a generic type, so each closed TComponent/TBehavior pair registers its own
        /// attached property.
        /// </summary>
        public static DependencyProperty IsEnabledForStyleProperty =
            DependencyProperty.RegisterAttached("IsEnabledForStyle", typeof(bool), typeof(StyleAttachableBehavior<TComponent, TBehavior>), new FrameworkPropertyMetadata(false, OnIsEnabledForStyleChanged));

        public bool IsEnabledForStyle
        {
            get
            {
                return (bool)GetValue(IsEnabledForStyleProperty);
            }
            set
            {
                SetValue(IsEnabledForStyleProperty, value);
            }
        }

        private static void OnIsEnabledForStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not UIElements are ignored.
            if (d is UIElement element)
            {
                var behaviours = Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(element);
                // Matches on exact type, so an instance of a subclass of TBehavior is not counted
                // as existing.
                var existingBehavior = behaviours.FirstOrDefault(b => b.GetType() == typeof(TBehavior)) as TBehavior;

                if (!(bool)e.NewValue)
                {
                    if (existingBehavior != null)
                    {
                        _ = behaviours.Remove(existingBehavior);
                    }
                }
                else if ((bool)e.NewValue)
                {
                    // Because adding is skipped when an instance exists, repeated true values
                    // leave one behaviour on the element.
                    if (existingBehavior == null)
                    {
                        behaviours.Add(new TBehavior());
                    }
                }
            }

        }

    }
}
