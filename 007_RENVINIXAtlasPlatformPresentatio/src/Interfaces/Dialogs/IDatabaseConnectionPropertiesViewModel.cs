/*
 * Edits one database connection: friendly name, server, database and root path, with lists of
 * server and database names and a refresh command for each list. A folder picker command, a test
 * command and an OK command are also exposed. IsQuerying and IsTesting flag busy work, and
 * Initialise takes an IDatabaseConnection.
 */
using System.Collections.Generic;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IDatabaseConnectionPropertiesViewModel : IMessageDialogViewModel
    {
        string FriendlyName { get; set; }
        string DatabaseName { get; set; }
        IList<string> DatabaseNames { get; }
        bool IsQuerying { get; set; }
        bool IsTesting { get; set; }
        ICommand OkButtonCommand { get; }
        ICommand RefreshDatabasesCommand { get; }
        ICommand RefreshServersCommand { get; }
        string RootPath { get; set; }
        ICommand SelectFolderCommand { get; }
        string ServerName { get; set; }
        IList<string> ServerNames { get; }
        ICommand TestButtonCommand { get; }

        void Initialise(IDatabaseConnection viewModel);
    }
}
