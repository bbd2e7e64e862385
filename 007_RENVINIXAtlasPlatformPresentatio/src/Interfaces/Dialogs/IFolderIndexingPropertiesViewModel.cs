/*
 * Message dialog view model for folder indexing properties, initialised from a default path or an
 * existing folder data source. Calling Initialise() with no argument picks the path overload with
 * null.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IFolderIndexingPropertiesViewModel : IMessageDialogViewModel
    {
        void Initialise(string defaultPath = null);
        void Initialise(IFolderDataSource dataSource);
    }
}
