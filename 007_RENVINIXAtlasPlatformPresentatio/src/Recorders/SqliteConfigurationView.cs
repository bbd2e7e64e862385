namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders
{
    /// <summary>
    /// Interaction logic for the SQLite configuration view.
    /// </summary>
    internal partial class SqliteConfigurationView : ISqliteConfigurationView
    {
        /// <summary>
        /// The markup is loaded by InitializeComponent from the XAML part of this class.
        /// </summary>
        public SqliteConfigurationView()
        {
            InitializeComponent();
        }
    }
}
