/*
 * Read-only view of one database connection: the wrapped connection, its names and root path, and
 * a status icon and message. SetState takes a connection check state.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IDatabaseConnectionViewModel
    {
        IDatabaseConnection DatabaseConnection { get; }

        string DatabaseName { get; }
        string FriendlyName { get; }
        string RootPath { get; }
        string ServerName { get; }
        string StatusIcon { get; }
        string StatusMessage { get; }

        void SetState(ConnectionCheckState state);
    }
}
