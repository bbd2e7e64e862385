/*
 * Base behavior for drag gestures on a FrameworkElement. On attach it subscribes to mouse move,
 * left-button-up and preview left-button-down, and forwards each event to a virtual hook that does
 * nothing here, so subclasses override only the hooks they need. The preview button-down handler
 * records the press position in StartPoint before its hook runs. OnDetaching removes the same four
 * subscriptions.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class DragBehavior<T> : Behavior<T> where T : FrameworkElement
    {
        #region Data Members (1)

        /// <summary>
        /// Written on every preview left press before OnAssociatedObjectPreviewMouseLeftButtonDown
        /// runs, so overrides can read the press position there and in the later move and button-up
        /// hooks.
        /// </summary>
        protected Point StartPoint;

        #endregion Data Members

        #region Methods (10)

        // Protected Methods (6)       

        protected virtual void OnAssociatedObjectLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
        }

        /// <summary>
        /// Both button-up hooks run for every MouseLeftButtonUp, in the order they were subscribed
        /// in OnAttached: OnAssociatedObjectLeftButtonUp first, then this one.
        /// </summary>
        protected virtual void OnAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
        }

        protected virtual void OnAssociatedObjectMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
        }

        protected virtual void OnAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseMove += HandleAssociatedObjectMouseMove;
            this.AssociatedObject.MouseLeftButtonUp += HandleAssociatedObjectLeftButtonUp;
            this.AssociatedObject.MouseLeftButtonUp += HandleAssociatedObjectMouseLeftButtonUp;
            // The tunneling preview event reaches this element before its children, so the start
            // point is recorded even if a child handles the bubbling button-down.
            this.AssociatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectPreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            // AssociatedObject is still set during OnDetaching, so the handlers can be removed
            // from the same element they were added to.
            base.OnDetaching();
            this.AssociatedObject.MouseMove -= HandleAssociatedObjectMouseMove;
            this.AssociatedObject.MouseLeftButtonUp -= HandleAssociatedObjectLeftButtonUp;
            this.AssociatedObject.MouseLeftButtonUp -= HandleAssociatedObjectMouseLeftButtonUp;
            this.AssociatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectPreviewMouseLeftButtonDown;
        }

        // Private Methods (4) 

        /// <summary>
        /// Handles the AssociatedObject's MouseLeftButtonUp event so OnAssociatedObjectLeftButtonUp
        /// is always properly called.
        /// </summary>
        private void HandleAssociatedObjectLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnAssociatedObjectLeftButtonUp(sender, e);
        }

        /// <summary>
        /// Handles the AssociatedObject's MouseLeftButtonUp event so OnAssociatedObjectMouseLeftButtonUp
        /// is always properly called.
        /// </summary>
        private void HandleAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnAssociatedObjectMouseLeftButtonUp(sender, e);
        }

        private void HandleAssociatedObjectMouseMove(object sender, MouseEventArgs e)
        {
            OnAssociatedObjectMouseMove(sender, e);
        }

        /// <summary>
        /// Handles the AssociatedObject's PreviewMouseLeftButtonDown event, records the start point and calls
        /// OnAssociatedObjectPreviewMouseLeftButtonDown.
        /// </summary>
        private void HandleAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken with a null reference element instead of AssociatedObject.
            StartPoint = e.GetPosition(null);
            OnAssociatedObjectPreviewMouseLeftButtonDown(sender, e);
        }

        #endregion Methods
    }
}
