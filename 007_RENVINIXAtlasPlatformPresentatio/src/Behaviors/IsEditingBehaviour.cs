/*
 * Declares an attached bool IsEditing that defaults to false and has no change callback, so it
 * only stores a flag that bindings and styles can read or set.
 */
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
	public static class IsEditingBehaviour
	{
		public static readonly DependencyProperty IsEditingProperty =
			DependencyProperty.RegisterAttached("IsEditing", typeof(bool), typeof(IsEditingBehaviour),
		        new FrameworkPropertyMetadata(false));

		public static void SetIsEditing(DependencyObject obj, bool isEnabled)
		{
		    obj.SetValue(IsEditingProperty, isEnabled);
		}

		public static bool GetIsEditing(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsEditingProperty);
		}
	}
}
