/*
 * Declares an attached bool IsNew with no change callback. Its default is true, so any element on
 * which it was never set reads as new until something sets it to false.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    [ExcludeFromCodeCoverage]
    public static class IsNewBehaviour
    {
        public static readonly DependencyProperty IsNewProperty =
            DependencyProperty.RegisterAttached("IsNew", typeof(bool), typeof(IsNewBehaviour), 
                new FrameworkPropertyMetadata(true));

        public static bool GetIsNew(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsNewProperty);
        }

        public static void SetIsNew(DependencyObject obj, bool isNew)
        {
            obj.SetValue(IsNewProperty, isNew);
        }
    }
}
