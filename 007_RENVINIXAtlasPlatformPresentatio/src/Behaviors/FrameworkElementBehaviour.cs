/*
 * Provides an attached bool IsFocused that both moves keyboard focus to a FrameworkElement and
 * follows the element's actual focus. Setting it true focuses the element at once if it is loaded,
 * or on its Loaded event if not. The first change on an element also hooks GotFocus and LostFocus,
 * so the property is written back as focus comes and goes. The Loaded handler is stored per
 * element so that setting the property to false can remove that same delegate.
 */
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
	public static class FrameworkElementBehaviour
	{
		public static readonly DependencyProperty IsFocusedProperty = 
            DependencyProperty.RegisterAttached("IsFocused", typeof (bool), typeof(FrameworkElementBehaviour), 
                new PropertyMetadata(false, OnFocusOnLoadedChanged));

		/// <summary>
		/// Holds each element's Loaded handler so the same delegate can later be removed with -=; a
		/// non-null value also marks that the GotFocus and LostFocus hooks are already in place.
		/// </summary>
		private static readonly DependencyProperty SetFocusEventHandlerProperty =
			DependencyProperty.RegisterAttached("SetFocusEventHandler", typeof(RoutedEventHandler), typeof(FrameworkElementBehaviour), new PropertyMetadata(null));

		public static bool GetIsFocused(DependencyObject element)
    {
			return (bool)element.GetValue(IsFocusedProperty);
		}

		public static void SetIsFocused(DependencyObject element, bool value)
    {
			element.SetValue(IsFocusedProperty, value);
		}

		private static void SetSetFocusEventHandler(DependencyObject element, RoutedEventHandler value) {
			element.SetValue(SetFocusEventHandlerProperty, value);
		}

		private static RoutedEventHandler GetSetFocusEventHandler(DependencyObject element) {
			return (RoutedEventHandler)element.GetValue(SetFocusEventHandlerProperty);
		}

		private static void OnFocusOnLoadedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Elements that are not FrameworkElements or are not focusable are ignored, and the
			// property then only stores the value.
			if ((d is FrameworkElement element) && element.Focusable)
			{
				var setFocusEventHandler = GetSetFocusEventHandler(d);

				if (setFocusEventHandler == null) {
					setFocusEventHandler = (s, args) => { ((FrameworkElement) s).Focus(); };
					SetSetFocusEventHandler(d, setFocusEventHandler);

					// GotFocus bubbles, so the OriginalSource check keeps a focused child from
					// marking this element as focused.
					element.GotFocus += (s, args) => { if (args.OriginalSource == s) SetIsFocused((DependencyObject) s, true); };
					element.LostFocus += (s, args) => SetIsFocused((DependencyObject) s, false);
				}

				if ((bool) e.NewValue)
				{
					// When GotFocus writes true, the element already has focus, so this check
					// stops Focus from being called again.
					if (!element.IsFocused)
					{
						if (element.IsLoaded) {
							element.Focus();
						}
						else 
						{
							element.Loaded += setFocusEventHandler;
						}
					}
				}
				else {
					// Removing a handler that was never added does nothing, so this is harmless
					// when the element was already loaded.
					element.Loaded -= setFocusEventHandler;
				}
			}
		}
	}
}
