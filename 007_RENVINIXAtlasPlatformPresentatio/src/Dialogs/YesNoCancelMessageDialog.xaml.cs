using System;
using System.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Question box with yes, no and optional cancel buttons.
    /// </summary>
    internal partial class YesNoCancelMessageDialog : Window, IYesNoCancelMessageDialog
    {
        public YesNoCancelMessageDialog()
        {
            InitializeComponent();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }
    }
}
