/*
 * Presents one service data source as a list item. It reads the connection's name and addresses
 * straight from the data source and keeps a status icon and message in step with the connection
 * state. The constructor sets both from the current state and subscribes to StateChanged. Disposal
 * unsubscribes, which matters because otherwise the data source's event keeps this view model
 * referenced and updating.
 */
using System;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal class ServiceConnectionViewModel : ViewModelBase
    {
        private string statusIcon;
        private string statusMessage;

        public ServiceConnectionViewModel(IServiceDataSource serviceDataSource)
        {
            // The data source must be non-null, since it is dereferenced at once to subscribe and
            // read the state.
            DataSource = serviceDataSource;
            DataSource.StateChanged += HandleServiceConnectionStateChanged;
            SetState(serviceDataSource.State);
        }

        public IServiceDataSource DataSource { get;  }
        public string FriendlyName => DataSource.Connection.FriendlyName;

        public string StatusIcon
        {
            get { return statusIcon; }
            private set
            {
                // These setters notify only on an actual change, so repeated events carrying the
                // same state raise no notifications.
                if (statusIcon == value)
                    return;

                statusIcon = value;
                NotifyPropertyChanged(nameof(StatusIcon));
            }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            private set
            {
                if (statusMessage == value)
                    return;

                statusMessage = value;
                NotifyPropertyChanged(nameof(StatusMessage));
            }
        }

        /// <summary>
        /// These read the live config on every access and raise no change notification of their
        /// own.
        /// </summary>
        public Uri Uri => DataSource.Connection.Config.Uri;
        public Uri WebSocketUri => DataSource.Connection.Config.WebSocketUri;
        public bool IsAuthorizationEnabled => DataSource.Connection.Config.Authorization != null;

        protected override void OnDisposeManagedResources()
        {
            DataSource.StateChanged -= HandleServiceConnectionStateChanged;

            base.OnDisposeManagedResources();
        }


        private void HandleServiceConnectionStateChanged(object sender, ValueChangedEventArgs<DataSourceConnectionState> e)
        {
            SetState(e.NewValue);
        }

        private void SetState(DataSourceConnectionState state)
        {
            StatusIcon = ServiceConnectionStatePresentation.GetIconResource(state);
            StatusMessage = ServiceConnectionStatePresentation.GetMessage(state);
        }
    }
}
