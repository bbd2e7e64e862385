/*
 * A WPF window that serves as the database connection dialog, exposing its size, position, owner,
 * title, state, dispatcher and DataContext through explicit IWindow and IView members that forward
 * to the Window's own members. Closing is intercepted: the close is cancelled and the window
 * hidden, so the same instance stays alive and can be shown again, and the optional ClosedAction
 * callback is run.
 */
using System.ComponentModel;
using System.Windows;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Interaction logic for DatabaseConnectionDialog.xaml
    /// </summary>
    internal partial class DatabaseConnectionDialog : Window, IDatabaseConnectionDialog
    {
        public DatabaseConnectionDialog()
        {
            this.InitializeComponent();
            // Subscribing here routes both title-bar closes and calls to Close() through
            // HandleClosing.
            this.Closing += new CancelEventHandler(HandleClosing);
        }

        /// <summary>
        /// Cancelling and hiding keeps this window instance usable for another Show; ClosedAction
        /// runs after the hide, so the callback sees the window already hidden, and a null
        /// ClosedAction is simply skipped.
        /// </summary>
        private void HandleClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();

            if (ClosedAction != null)
                ClosedAction();
        }

        public System.Action ClosedAction { get; set; }

        public System.Action LoadedAction { get; set; }

        #region IWindow

        /// <summary>
        /// Forwards to Window.Closed, which WPF raises only when a close is not cancelled; while
        /// HandleClosing cancels closing, ClosedAction is the callback that runs instead.
        /// </summary>
        event System.EventHandler IWindow.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }

        bool IWindow.Activate()
        {
            return this.Activate();
        }

        /// <summary>
        /// Window.Close raises Closing, so through this member the dialog is hidden and
        /// ClosedAction runs.
        /// </summary>
        void IWindow.Close()
        {
            this.Close();
        }

        void IWindow.Show()
        {
            this.Show();
        }

        System.Nullable<bool> IWindow.ShowDialog()
        {
            return this.ShowDialog();
        }

        System.Windows.Threading.Dispatcher IWindow.Dispatcher
        {
            get { return this.Dispatcher; }
        }

        double IWindow.Height
        {
            get
            {
                return this.Height;
            }
            set
            {
                this.Height = value;
            }
        }

        double IWindow.Left
        {
            get
            {
                return this.Left;
            }
            set
            {
                this.Left = value;
            }
        }

        Window IWindow.Owner
        {
            get
            {
                return this.Owner;
            }
            set
            {
                this.Owner = value;
            }
        }

        string IWindow.Title
        {
            get { return this.Title; }
        }

        double IWindow.Top
        {
            get
            {
                return this.Top;
            }
            set
            {
                this.Top = value;
            }
        }
        
        double IWindow.Width
        {
            get
            {
                return this.Width;
            }
            set
            {
                this.Width = value;
            }
        }

        WindowState IWindow.WindowState
        {
            get
            {
                return this.WindowState;
            }
            set
            {
                this.WindowState = value;
            }
        }

        #endregion

        #region IView

        /// <summary>
        /// Maps to the element's DataContext, so a view model assigned through IView becomes the
        /// binding source for the XAML.
        /// </summary>
        object IView.DataContext
        {
            get
            {
                return base.DataContext;
            }
            set
            {
                base.DataContext = value;
            }
        }

        #endregion
    }
}
