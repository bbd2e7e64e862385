/*
 * WPF window code-behind that loads its XAML markup in the constructor and holds two
 * caller-assigned callbacks, ClosedAction and LoadedAction, as plain settable properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal partial class SetSelectionDialog : Window, ISetSelectionDialog
    {
        public SetSelectionDialog()
        {
            InitializeComponent();
        }

        public Action ClosedAction { get; set; }
        public Action LoadedAction { get; set; }
    }
}
