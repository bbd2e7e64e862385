/*
 * Content control that adds one dependency property, IsBusy, which defaults to false. Templates
 * and bindings can read the flag; the class itself has no other behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Controls.BusyIndicatorWithContent
{
    public class BusyIndicatorWithContent
        : ContentControl
    {
        #region DependencyProperties

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(BusyIndicatorWithContent), new PropertyMetadata(false));

        #endregion

        #region Public Properties

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        #endregion
    }
}
