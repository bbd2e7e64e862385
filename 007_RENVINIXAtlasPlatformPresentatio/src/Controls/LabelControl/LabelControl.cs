/*
 * Content control that adds one string dependency property, Label, defaulting to an empty string,
 * which templates and bindings can read beside the hosted content.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Controls.LabelControl
{
    public class LabelControl
        : ContentControl
    {
        #region DependencyProperties

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(LabelControl), new PropertyMetadata(string.Empty));

        #endregion

        #region Public Properties

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        #endregion
    }
}
