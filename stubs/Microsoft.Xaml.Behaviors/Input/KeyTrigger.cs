// Stands in for the Microsoft.Xaml.Behaviors.Input namespace (WPF behaviours library): working replacement.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Xaml.Behaviors.Input
{
    /// <summary>
    /// Whether a key trigger fires on key down or key up.
    /// </summary>
    public enum KeyTriggerFiredOn
    {
        KeyDown,
        KeyUp,
    }

    /// <summary>
    /// Runs its actions when a key with the given modifiers is pressed anywhere in the window of
    /// the element it is attached to. The key handler is hooked on the window (or the top of the
    /// element's tree) once the element has loaded, in <see cref="OnEvent"/>.
    /// </summary>
    public class KeyTrigger : EventTriggerBase<UIElement>
    {
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(Key), typeof(KeyTrigger));

        public static readonly DependencyProperty ModifiersProperty =
            DependencyProperty.Register("Modifiers", typeof(ModifierKeys), typeof(KeyTrigger));

        public static readonly DependencyProperty FiredOnProperty =
            DependencyProperty.Register("FiredOn", typeof(KeyTriggerFiredOn), typeof(KeyTrigger));

        private UIElement keyTarget;

        public Key Key
        {
            get { return (Key)this.GetValue(KeyProperty); }
            set { this.SetValue(KeyProperty, value); }
        }

        public ModifierKeys Modifiers
        {
            get { return (ModifierKeys)this.GetValue(ModifiersProperty); }
            set { this.SetValue(ModifiersProperty, value); }
        }

        public KeyTriggerFiredOn FiredOn
        {
            get { return (KeyTriggerFiredOn)this.GetValue(FiredOnProperty); }
            set { this.SetValue(FiredOnProperty, value); }
        }

        protected override string GetEventName()
        {
            return "Loaded";
        }

        protected override void OnEvent(EventArgs eventArgs)
        {
            this.UnhookKeyTarget();

            var source = this.Source;
            this.keyTarget = (UIElement)Window.GetWindow(source) ?? GetRoot(source);

            if (this.FiredOn == KeyTriggerFiredOn.KeyDown)
            {
                this.keyTarget.KeyDown += this.OnKeyPressed;
            }
            else
            {
                this.keyTarget.KeyUp += this.OnKeyPressed;
            }
        }

        protected override void OnDetaching()
        {
            this.UnhookKeyTarget();
            base.OnDetaching();
        }

        private static UIElement GetRoot(UIElement element)
        {
            DependencyObject current = element;
            UIElement root = element;
            while (current != null)
            {
                if (current is UIElement uiElement)
                {
                    root = uiElement;
                }

                current = current is Visual ? VisualTreeHelper.GetParent(current) : null;
            }

            return root;
        }

        private void UnhookKeyTarget()
        {
            if (this.keyTarget == null)
            {
                return;
            }

            this.keyTarget.KeyDown -= this.OnKeyPressed;
            this.keyTarget.KeyUp -= this.OnKeyPressed;
            this.keyTarget = null;
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            // A system key (Alt held) reports Key.System; the real key is in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == this.Key && Keyboard.Modifiers == this.Modifiers)
            {
                this.InvokeActions(e);
            }
        }
    }
}
