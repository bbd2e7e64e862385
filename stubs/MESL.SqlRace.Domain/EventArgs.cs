// Working replacement for the session-data library: event argument types.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using SELNEVO.Core;

    public class SessionEventArgs : EventArgs
    {
        public SessionEventArgs(SessionEventType eventType, SessionKey sessionKey, string message = null, IDictionary<string, object> eventDetails = null)
        {
            this.EventType = eventType;
            this.SessionKey = sessionKey;
            this.Message = message;
            this.EventDetails = eventDetails ?? new Dictionary<string, object>();
        }

        public SessionEventType EventType { get; }

        public SessionKey SessionKey { get; }

        public string Message { get; }

        public IDictionary<string, object> EventDetails { get; }
    }

    public class SessionStatusChangedEventArgs : EventArgs
    {
        public SessionStatusChangedEventArgs(SessionKey sessionKey, SessionState sessionState)
        {
            this.SessionKey = sessionKey;
            this.SessionState = sessionState;
        }

        public SessionKey SessionKey { get; }

        public SessionState SessionState { get; }
    }

    public class SessionDetailChangedEventArgs : EventArgs
    {
        public SessionDetailChangedEventArgs(SessionKey sessionKey, KeyValuePair<string, object> sessionDetailItem)
        {
            this.SessionKey = sessionKey;
            this.SessionDetailItem = sessionDetailItem;
        }

        public SessionKey SessionKey { get; }

        public KeyValuePair<string, object> SessionDetailItem { get; }
    }

    public class SessionNotAvailableEventArgs : EventArgs
    {
        public SessionNotAvailableEventArgs(SessionKey sessionKey)
        {
            this.SessionKey = sessionKey;
        }

        public SessionKey SessionKey { get; }
    }

    public class SessionIdentifierChangedEventArgs : EventArgs
    {
        public SessionIdentifierChangedEventArgs(SessionKey sessionKey, string identifier)
        {
            this.SessionKey = sessionKey;
            this.Identifier = identifier;
        }

        public SessionKey SessionKey { get; }

        public string Identifier { get; }
    }

    public class SessionStartTimeChangedEventArgs : EventArgs
    {
        public SessionStartTimeChangedEventArgs(SessionKey sessionKey, long startTime)
        {
            this.SessionKey = sessionKey;
            this.StartTime = startTime;
        }

        public SessionKey SessionKey { get; }

        public long StartTime { get; }
    }

    public class AddChannelDataErrorEventArgs : EventArgs
    {
        public AddChannelDataErrorEventArgs(SessionKey sessionKey, uint channelId, ChannelDataSourceType channelDataSource, string message)
        {
            this.SessionKey = sessionKey;
            this.ChannelId = channelId;
            this.ChannelDataSource = channelDataSource;
            this.Message = message;
        }

        public SessionKey SessionKey { get; }

        public uint ChannelId { get; }

        public ChannelDataSourceType ChannelDataSource { get; }

        public string Message { get; }
    }

    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(object item)
        {
            this.Item = item;
        }

        public object Item { get; }
    }

    public class ItemErrorArgs : EventArgs
    {
        public ItemErrorArgs(IList<ErrorData> errorData)
        {
            this.ErrorData = errorData;
        }

        public IList<ErrorData> ErrorData { get; }
    }

    public class CompositeSessionEventArgs : EventArgs
    {
        public CompositeSessionEventArgs(CompositeSessionKey compositeSessionKey, SessionKey sessionKey)
        {
            this.CompositeSessionKey = compositeSessionKey;
            this.SessionKey = sessionKey;
        }

        public CompositeSessionKey CompositeSessionKey { get; }

        public SessionKey SessionKey { get; }
    }
}

namespace MESL.SqlRace.Domain.Collections
{
    using System;
    using SELNEVO.Core;

    public class LapEventArgs : EventArgs
    {
        public LapEventArgs(SessionKey sessionKey, Lap lap)
        {
            this.SessionKey = sessionKey;
            this.Lap = lap;
        }

        public SessionKey SessionKey { get; }

        public Lap Lap { get; }
    }
}
