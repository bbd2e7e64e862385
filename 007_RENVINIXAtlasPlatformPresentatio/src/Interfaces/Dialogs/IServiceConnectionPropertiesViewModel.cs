/*
 * Message dialog view model for one service connection's properties. Initialise takes an optional
 * service data source, which is null when omitted.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IServiceConnectionPropertiesViewModel : IMessageDialogViewModel
    {
        void Initialise(IServiceDataSource dataSource = null);
    }
}
