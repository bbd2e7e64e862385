/*
 * Keeps the template a ContentPresenter showed before an editing template was assigned to it.
 * Setting the attached EditingTemplate on a ContentPresenter stores the presenter's current
 * ContentTemplate in the internal OriginalTemplate property, where GetOriginalTemplate can read it
 * back. The callback never changes ContentTemplate itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Class to support switching contents as target to in-place edit.
    /// </summary>
    public static class InPlaceEditBehaviour
    {
        public static readonly DependencyProperty EditingTemplateProperty =
            DependencyProperty.RegisterAttached(
                "EditingTemplate",
                typeof (DataTemplate),
                typeof (InPlaceEditBehaviour),
                new FrameworkPropertyMetadata(null, EditingTemplateChanged));

        /// <summary>
        /// Internal and without a callback; it is written only from EditingTemplateChanged or by
        /// internal callers.
        /// </summary>
        internal static readonly DependencyProperty OriginalTemplateProperty =
            DependencyProperty.RegisterAttached(
                "OriginalTemplate",
                typeof (DataTemplate),
                typeof (InPlaceEditBehaviour),
                new FrameworkPropertyMetadata((PropertyChangedCallback) null));

        public static DataTemplate GetEditingTemplate(DependencyObject element)
        {
            return (DataTemplate) element.GetValue(EditingTemplateProperty);
        }

        public static void SetEditingTemplate(DependencyObject element, DataTemplate value)
        {
            element.SetValue(EditingTemplateProperty, value);
        }

        internal static DataTemplate GetOriginalTemplate(DependencyObject element)
        {
            return (DataTemplate) element.GetValue(OriginalTemplateProperty);
        }

        internal static void SetOriginalTemplate(DependencyObject element, DataTemplate value)
        {
            element.SetValue(OriginalTemplateProperty, value);
        }

        private static void EditingTemplateChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is ContentPresenter presenter)) return;

            // Example: the presenter shows A and EditingTemplate is set to B, so OriginalTemplate
            // becomes A. A null value, or a value equal to the current ContentTemplate, leaves the
            // saved template as it was.
            if (args.NewValue is DataTemplate newValue && presenter.ContentTemplate != newValue)
                SetOriginalTemplate(presenter, presenter.ContentTemplate);
        }
    }
}
