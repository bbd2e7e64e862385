using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    /// <summary>
    /// Shows the parameters of the display the parameter browser works on.
    /// </summary>
    internal partial class GenericXAxisSelectedParameterPresenterView : UserControl, IGenericXAxisSelectedParameterPresenterView
    {
        public GenericXAxisSelectedParameterPresenterView()
        {
            InitializeComponent();
        }
    }
}
