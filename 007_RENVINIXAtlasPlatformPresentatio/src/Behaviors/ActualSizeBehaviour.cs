/*
 * Publishes a FrameworkElement's rendered size as dependency properties so that bindings can read
 * it. Setting IsMoniteringSize to true subscribes a static SizeChanged handler, which copies
 * ActualHeight, ActualWidth and the two together as a Size onto the same element. Setting it back
 * to false unsubscribes that handler. Height, Width and Size are registered with Register rather
 * than RegisterAttached, yet they are read and written on any element through the static
 * accessors.
 */
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public abstract class ActualSizeBehaviour : DependencyObject
    {
        #region Properties

        /// <summary>
        /// Defaults to false. The change callback runs only when the stored value really changes,
        /// so setting true twice in a row does not subscribe the handler twice.
        /// </summary>
        public static readonly DependencyProperty IsMoniteringSizeProperty =
            DependencyProperty.RegisterAttached(
                "IsMoniteringSize",
                typeof(bool),
                typeof(ActualSizeBehaviour),
                new PropertyMetadata(false, OnIsMoniteringSizeChanged));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(
                "Height", typeof(double), typeof(ActualSizeBehaviour));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(
                "Width", typeof(double), typeof(ActualSizeBehaviour));

        /// <summary>
        /// The default is an empty Size (0 by 0) until the first SizeChanged after monitoring
        /// starts, because turning monitoring on copies no values by itself.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(
                "Size", typeof(Size), typeof(ActualSizeBehaviour), new FrameworkPropertyMetadata(default(Size)));
        
        #endregion Properties

        #region Attached Properties Accessor Methods

        public static double GetHeight(DependencyObject element)
        {
            return (double) element.GetValue(HeightProperty);
        }

        public static bool GetIsMoniteringSize(DependencyObject element)
        {
            return (bool)element.GetValue(IsMoniteringSizeProperty);
        }

        public static Size GetSize(DependencyObject element)
        {
            return (Size)element.GetValue(SizeProperty);
        }

        public static double GetWidth(DependencyObject element)
        {
            return (double)element.GetValue(WidthProperty);
        }

        public static void SetHeight(DependencyObject element, double value)
        {
            element.SetValue(HeightProperty, value);
        }

        public static void SetIsMoniteringSize(DependencyObject element, bool value)
        {
            element.SetValue(IsMoniteringSizeProperty, value);
        }

        public static void SetSize(DependencyObject element, Size value)
        {
            element.SetValue(SizeProperty, value);
        }

        public static void SetWidth(DependencyObject element, double value)
        {
            element.SetValue(WidthProperty, value);
        }
        
        #endregion Attached Properties Accessor Methods

        #region Private Methods

        private static void FrameworkElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement frameworkElement = (FrameworkElement) sender;
            if (frameworkElement != null)
            {
                SetHeight(frameworkElement, frameworkElement.ActualHeight);
                SetWidth(frameworkElement, frameworkElement.ActualWidth);
                // Height and Width are written before Size, so anything bound to Size sees the
                // complete new dimensions when it updates.
                SetSize(frameworkElement, new Size(frameworkElement.ActualWidth, frameworkElement.ActualHeight));
            }
        }

        private static void OnIsMoniteringSizeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The direct cast means the property may only be set on a FrameworkElement; any other
            // DependencyObject throws InvalidCastException here.
            FrameworkElement fe = (FrameworkElement) dependencyObject;
            if ((bool) dependencyPropertyChangedEventArgs.NewValue)
            {
                // The handler is a static method, so the delegate added here is equal to the one
                // removed in the else branch, and no per-element storage is needed.
                fe.SizeChanged += FrameworkElementSizeChanged;
            }
            else
            {
                fe.SizeChanged -= FrameworkElementSizeChanged;
            }
        }
        #endregion Private Methods
    }    
}
