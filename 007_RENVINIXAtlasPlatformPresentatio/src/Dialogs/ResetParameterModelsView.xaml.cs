/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  public partial class ResetParameterModelsView : UserControl
  {
    public ResetParameterModelsView()
    {
      InitializeComponent();
    }
  }
}
