/*
 * Code-behind for a WPF user control used as the envelope properties view: InitializeComponent
 * loads its markup, and the IView data context maps onto the control's own DataContext.
 */
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Client.Presentation.Displays.Properties
{
    //
    // Summary:
    //     The envelope properties view.
    internal partial class EnvelopePropertiesView : UserControl, IDisplayPropertiesView, IView, IPropertiesContainerAutoHidePopout
    {
        /// <summary>
        /// Explicit implementation, so a caller holding only an IView sets the same DataContext
        /// that the markup's bindings read.
        /// </summary>
        object IView.DataContext
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        public EnvelopePropertiesView()
        {
            InitializeComponent();
        }
    }
}
