/*
 * Code-behind that only loads the XAML of a view marked as ISqlServerConfigurationView; it adds no
 * logic of its own.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    using RENVINIX.Atlas.Api.Presentation.Views;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SqlServerConfigurationView.xaml
    /// </summary>
    internal partial class SqlServerConfigurationView : UserControl, ISqlServerConfigurationView
    {
        public SqlServerConfigurationView()
        {
            this.InitializeComponent();
        }
    }
}
