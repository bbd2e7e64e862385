using System;
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;

/// <summary>
/// Viemodel for <see cref="FunctionsConfigurationView"/>
/// </summary>
internal sealed class FunctionsConfigurationViewModel : ConfigurationViewModelBase, IFunctionsConfigurationViewModel
{
    #region Fields

    private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
    private readonly IDialogProvider dialogProvider;
    private readonly ISqlRaceConfigurationService sqlRaceConfigurationService;

    private string functionsFolderPath;
    private string constantFolderPath;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor for <see cref="FunctionsConfigurationViewModel"/>
    /// </summary>
    /// <param name="configurationService"><see cref="IConfigurationService"/></param>
    /// <param name="sqlRaceConfigurationService"><see cref="ISqlRaceConfigurationService"/></param>
    /// <param name="dialogProvider"><see cref="IDialogProvider"/></param>
    /// <param name="atlasEnvironmentInfoProvider"><see cref="IAtlasEnvironmentInfoProvider"/></param>
    public FunctionsConfigurationViewModel(IConfigurationService configurationService,
                                           ISqlRaceConfigurationService sqlRaceConfigurationService,
                                           IDialogProvider dialogProvider,
                                           IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider) : base(configurationService)
    {
        this.sqlRaceConfigurationService = sqlRaceConfigurationService;
        this.dialogProvider = dialogProvider;
        this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

        FunctionsFolderPathDialogCommand =
            new DelegateCommand<string>(HandleFunctionsFolderPathDialogCommand);

        ConstantFolderPathDialogCommand =
            new DelegateCommand<string>(HandleConstantFolderPathDialogCommand);

        // When SQL Race initialises, both paths are re-read from stored settings, overwriting
        // whatever the fields held before.
        this.sqlRaceConfigurationService.SQLRaceInitialized += HandleSQLRaceInitialized;

        // The constructor runs this after the commands and the subscription exist, so a load
        // triggered from the base class can use them.
        Initialise();
    } // End of Constructor

    #endregion // Constructor

    #region Properties

    /// <summary>
    /// Gets or sets the <see cref="FunctionsFolderPath"/>
    /// </summary>
    public string FunctionsFolderPath
    {
        get => functionsFolderPath;
        set
        {
            // An unchanged value is neither written nor announced, so binding round-trips do not
            // cause extra setting writes.
            if (functionsFolderPath == value)
            {
                return;
            }

            functionsFolderPath = value;

            // The write happens before the notification, so anything reacting to the change can
            // already read the stored value.
            WriteFunctionsFolderPathSetting();

            NotifyPropertyChanged(nameof(FunctionsFolderPath));
        }
    } // End of FunctionsFolderPath

    public string ConstantFolderPath
    {
        get => constantFolderPath; set
        {
            if (constantFolderPath == value)
            {
                return;
            }

            constantFolderPath = value;

            WriteConstantsFolderPathSetting();

            NotifyPropertyChanged(nameof(ConstantFolderPath));
        }
    }
    /// <summary>
    /// Gets the <see cref="FunctionsFolderPathDialogCommand"/>.
    /// </summary>
    public ICommand FunctionsFolderPathDialogCommand { get; private set; }

    public ICommand ConstantFolderPathDialogCommand { get; private set; }
    #endregion

    #region Private Methods
    /// <summary>
    /// Loads the configuration.
    /// </summary>
    protected override void LoadConfiguration()
    {
        ReadFunctionsFolderPathSetting();
        ReadConstantsFolderPathSetting();
    }

    private string GetDefaultFunctionsFolderPath()
    {
        return atlasEnvironmentInfoProvider.FunctionsFolderPath;
    }

    private string GetDefaultConstantsFolderPath()
    {
        return atlasEnvironmentInfoProvider.ConstantsFolderPath;
    }

    /// <summary>
    /// Handles the <see cref="FunctionsFolderPath"/> dialog command.
    /// </summary>
    /// <param name="path">The initial path.</param>
    private void HandleFunctionsFolderPathDialogCommand(string path)
    {
        // Using the dialog provider, open the folder browser.
        var selectedPath = this.dialogProvider.ShowFolderBrowserDialog(path);

        // Check if the result is anything but empty result.
        if (selectedPath != string.Empty)
        {
            FunctionsFolderPath = selectedPath;
        }
    } // End of HandleFunctionsFolderPathDialogCommand

    private void HandleConstantFolderPathDialogCommand(string path)
    {
        var selectedPath = dialogProvider.ShowFolderBrowserDialog(path);

        if (selectedPath != string.Empty)
        {
            ConstantFolderPath = selectedPath;
        }
    }


    /// <summary>
    /// Handles the SQLRaceInitialized event of the sqlRaceConfigurationService object.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void HandleSQLRaceInitialized(object sender, EventArgs e)
    {
        ReadFunctionsFolderPathSetting();
        ReadConstantsFolderPathSetting();
    }

    /// <summary>
    /// Reads the functions folder path setting.
    /// </summary>
    private void ReadFunctionsFolderPathSetting()
    {
        // The field is written directly, bypassing the setter, so loading neither writes back nor
        // raises PropertyChanged. Bound controls update only if the base class notifies them.
        if (!this.sqlRaceConfigurationService.TryGetApplicationSetting(PresentationResources.FunctionsFolderPathSetting, out this.functionsFolderPath))
        {
            // A missing setting falls back to the environment default. The default stays unsaved
            // until the user changes the value.
            this.functionsFolderPath = GetDefaultFunctionsFolderPath();
        }
    } // End of ReadFunctionsFolderPathSetting

    /// <summary>
    /// Writes the functions folder path setting.
    /// </summary>
    private void WriteFunctionsFolderPathSetting()
    {
        this.sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(PresentationResources.FunctionsFolderPathSetting, this.functionsFolderPath);
    } // End of WriteFunctionsFolderPathSetting

    /// <summary>
    /// Reads constants folder path setting.
    /// </summary>
    private void ReadConstantsFolderPathSetting()
    {
        // Same rule as for functions: a direct field write with no notification, and the
        // environment default when the setting is absent.
        if (!sqlRaceConfigurationService.TryGetApplicationSetting(PresentationResources.ConstantsFolderPathSetting, out constantFolderPath))
        {
            constantFolderPath = GetDefaultConstantsFolderPath();
        }
    }

    /// <summary>
    /// Writes constants folder path setting.
    /// </summary>
    private void WriteConstantsFolderPathSetting()
    {
        sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(PresentationResources.ConstantsFolderPathSetting, constantFolderPath);
    }
    #endregion // Private Methods
}
