/*
 * Code-behind for the Viewbox-based icon that the recorder editor service creates with a short
 * name as its DataContext.
 */
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders
{
    internal partial class RecorderIcon
        : Viewbox
    {
        public RecorderIcon()
        {
            InitializeComponent();
        }
    }
}
