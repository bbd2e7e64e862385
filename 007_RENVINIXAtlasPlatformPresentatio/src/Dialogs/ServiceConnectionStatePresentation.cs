/*
 * Turns a data source connection state into display form: a pack URI for a coloured icon built
 * into the presentation assembly and a resource status message. The properties dialog's test
 * status and each connection list item both use it.
 */
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal static class ServiceConnectionStatePresentation
    {
        private const string FailedIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/red.ico";
        private const string SuccessIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/green.ico";
        private const string CheckingIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/blue.ico";

        public static string GetIconResource(DataSourceConnectionState connectionState)
        {
            // Both connected states map to green, and unauthorized, forbidden and offline map to
            // red. Checking and any value not listed fall through to blue.
            switch (connectionState)
            {
                case DataSourceConnectionState.ConnectedReadWrite:
                case DataSourceConnectionState.ConnectedReadOnly:
                    return SuccessIconSource;
                case DataSourceConnectionState.ConnectedReadWriteUnauthorized:
                case DataSourceConnectionState.ConnectedReadWriteForbidden:
                case DataSourceConnectionState.Offline:
                    return FailedIconSource;
                case DataSourceConnectionState.Checking:
                default:
                    return CheckingIconSource;
            }
        }

        public static string GetMessage(DataSourceConnectionState connectionState)
        {
            // Each listed state has its own resource string. Any other value yields an empty
            // string, which then shows as a blank status or test result.
            switch (connectionState)
            {
                case DataSourceConnectionState.ConnectedReadWrite:
                    return PresentationResources.ServiceConnectedReadWrite;
                case DataSourceConnectionState.ConnectedReadOnly:
                    return PresentationResources.ServiceConnectedReadOnly;
                case DataSourceConnectionState.Offline:
                    return PresentationResources.ServiceNotAvailable;
                case DataSourceConnectionState.ConnectedReadWriteUnauthorized:
                    return PresentationResources.ServiceAccessDeniedUnauthorized;
                case DataSourceConnectionState.ConnectedReadWriteForbidden:
                    return PresentationResources.ServiceAccessDeniedForbidden;
                case DataSourceConnectionState.Checking:
                    return PresentationResources.ServiceChecking;
                default:
                    return string.Empty;
            }
        }
    }

}
