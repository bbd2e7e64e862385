/*
 * Declares two configuration view models. The base one covers a data source, auto-export and
 * delete-on-close flags, and a validity check. The derived one adds a selected database engine, an
 * export folder with its own validity check, dirty and export-data flags, and an Init method that
 * fills these values in one call.
 */
using System.ComponentModel;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface ISqlConfigurationViewModel
  {
    /// <summary>
    /// Declares its own PropertyChanged event instead of inheriting INotifyPropertyChanged.
    /// </summary>
    event PropertyChangedEventHandler PropertyChanged;
    bool AutoExportSessionsEnabled { get; set; }
    string DataSource { get; set; }
    bool DeleteRecordedSessionOnClose { get; set; }
    bool IsConfigurationValid { get; }
  }

  public interface ISqlRaceConfigurationViewModel : ISqlConfigurationViewModel
  {
    bool IsCalledFromExportData { get; set; }
    bool IsDirty { get; set; }
    IDbEngine SelectedDbEngine { get; }

    string ExportFolder { get; set; }
    bool IsExportConfigurationValid { get; }

    /// <summary>
    /// The engine is passed as a string here, while SelectedDbEngine exposes an IDbEngine.
    /// </summary>
    void Init(string dbEngine, string dataSource, bool deleteRecordedSessionOnClose, bool autoExportSessionsEnabled, string exportFolder);
  }
}
