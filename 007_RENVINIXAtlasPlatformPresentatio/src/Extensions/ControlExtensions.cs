/*
 * Detaches an element from its logical Parent: it is removed from a Panel's children, or the
 * single content or child slot is cleared for a ContentControl or Decorator. Any other parent
 * type, or no parent, leaves the element untouched.
 */
using System.Windows.Controls;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions
{
    public static class ControlExtensions
    {
        public static void RemoveFromParent(this FrameworkElement control)
        {
            switch (control.Parent)
            {
                case Panel panel:
                    panel.Children.Remove(control);
                    break;
                case ContentControl contentControl:
                    contentControl.Content = null;
                    break;
                case Decorator decorator:
                    decorator.Child = null;
                    break;
            }
        }
    }
}
