/*
 * WPF user control whose code-behind loads its XAML and exposes the selected database engine, its
 * data source and the delete-on-close choice as dependency properties, so XAML bindings, styles
 * and triggers can target them.
 */
using RENVINIX.Atlas.Api.Presentation.Views;
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// Interaction logic for SqlRaceConfigurationView.xaml
    /// </summary>
    public partial class SqlRaceConfigurationView : UserControl, IView
    {
        public SqlRaceConfigurationView()
        {
            this.InitializeComponent();
        }

        public string DataSource
        {
            get { return (string)base.GetValue(DataSourceProperty); }
            set { base.SetValue(DataSourceProperty, value); }
        }

        public string DbEngine
        {
            get { return (string)base.GetValue(DbEngineProperty); }
            set { base.SetValue(DbEngineProperty, value); }
        }

        public bool DeleteRecordedSessionOnClose
        {
            get { return (bool)base.GetValue(DeleteRecordedSessionOnCloseProperty); }
            set { base.SetValue(DeleteRecordedSessionOnCloseProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so each property starts at its type default: null for the
        /// two strings and false for the bool. The CLR wrappers above only forward to GetValue and
        /// SetValue, so logic added there would be skipped when a binding sets the value.
        /// </summary>
        public static readonly DependencyProperty DbEngineProperty =
            DependencyProperty.Register("DbEngine", typeof(string), typeof(SqlRaceConfigurationView));

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(string), typeof(SqlRaceConfigurationView));

        public static readonly DependencyProperty DeleteRecordedSessionOnCloseProperty =
            DependencyProperty.Register("DeleteRecordedSessionOnClose", typeof(bool), typeof(SqlRaceConfigurationView));
    }
}
