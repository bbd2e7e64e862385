// Working replacement for the session-data library: configuration and content items of a session.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MESL.SqlRace.Enumerators;
    using SELNEVO.Core;

    public class Lap : Collections.ILap
    {
        private static int nextLapId;

        public Lap(long startTime, short number, byte triggerSource, string name, bool countForFastestLap)
        {
            this.StartTime = startTime;
            this.Number = number;
            this.TriggerSource = triggerSource;
            this.Name = name;
            this.CountForFastestLap = countForFastestLap;
            this.LapId = System.Threading.Interlocked.Increment(ref nextLapId);
        }

        public int LapId { get; set; }

        public long StartTime { get; set; }

        public long? EndTime { get; set; }

        public short Number { get; set; }

        public string Name { get; set; }

        public byte TriggerSource { get; set; }

        public bool CountForFastestLap { get; set; }

        public SessionKey SessionKey { get; set; }

        public long? LapTime => this.EndTime.HasValue ? this.EndTime.Value - this.StartTime : null;
    }

    public class MarkerProperty
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public string Format { get; set; }

        public string Unit { get; set; }

        public string Value { get; set; }
    }

    public class Marker
    {
        public Marker(long? startTimestamp, long? endTimestamp, string label, string markerType, string description, List<MarkerProperty> properties)
        {
            this.StartTimestamp = startTimestamp;
            this.EndTimestamp = endTimestamp;
            this.Label = label;
            this.MarkerType = markerType;
            this.Description = description;
            this.Properties = properties ?? new List<MarkerProperty>();
            this.MarkerGuid = Guid.NewGuid();
        }

        public Guid MarkerGuid { get; set; }

        public long? StartTimestamp { get; set; }

        public long? EndTimestamp { get; set; }

        public string Label { get; set; }

        public string MarkerType { get; set; }

        public string Description { get; set; }

        public bool IsTransient { get; set; }

        public List<MarkerProperty> Properties { get; }
    }

    public class SessionDataItem
    {
        public SessionDataItem(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public object Value { get; set; }
    }

    public class ParameterGroup
    {
        public ParameterGroup(string identifier, string description)
        {
            this.Identifier = identifier;
            this.Description = description;
        }

        public string Identifier { get; }

        public string Description { get; }

        public IList<ParameterGroup> SubGroups { get; } = new List<ParameterGroup>();
    }

    public class ApplicationGroup
    {
        public ApplicationGroup(string identifier, string description, IList<string> parameterGroups = null, int startPosition = 0, uint? applicationId = null)
        {
            this.Identifier = identifier;
            this.Description = description;
            this.ParameterGroupIdentifiers = parameterGroups ?? new List<string>();
            this.StartPosition = startPosition;
            this.ApplicationId = applicationId;
        }

        public string Identifier { get; }

        public string Description { get; }

        public uint? ApplicationId { get; }

        public int StartPosition { get; }

        public IList<string> ParameterGroupIdentifiers { get; }

        /// <summary>The parameter groups named by this application group, resolved when the configuration is committed.</summary>
        public IList<ParameterGroup> SubGroups { get; } = new List<ParameterGroup>();
    }

    public abstract class ConversionBase
    {
        protected ConversionBase(string name, string units, string formatString)
        {
            this.Name = name;
            this.Units = units;
            this.FormatString = formatString;
        }

        public string Name { get; }

        public string Units { get; }

        public string FormatString { get; }

        public abstract double Convert(double rawValue);
    }

    /// <summary>value = (c1·x² + c2·x + c3) / (c4·x² + c5·x + c6).</summary>
    public class RationalConversion : ConversionBase
    {
        public RationalConversion(string name, string units, string formatString, double coefficient1, double coefficient2, double coefficient3, double coefficient4, double coefficient5, double coefficient6)
            : base(name, units, formatString)
        {
            this.Coefficients = new[] { coefficient1, coefficient2, coefficient3, coefficient4, coefficient5, coefficient6 };
        }

        public double[] Coefficients { get; }

        public static RationalConversion CreateSimple1To1Conversion(string name, string units, string formatString)
        {
            return new RationalConversion(name, units, formatString, 0, 1, 0, 0, 0, 1);
        }

        public override double Convert(double x)
        {
            var c = this.Coefficients;
            var denominator = (c[3] * x * x) + (c[4] * x) + c[5];
            return denominator == 0 ? double.NaN : ((c[0] * x * x) + (c[1] * x) + c[2]) / denominator;
        }
    }

    public class TextConversion : ConversionBase
    {
        public TextConversion(string name, string units, string formatString, double[] values, string[] stringValues, string defaultValue)
            : base(name, units, formatString)
        {
            this.Values = values ?? Array.Empty<double>();
            this.StringValues = stringValues ?? Array.Empty<string>();
            this.DefaultValue = defaultValue;
        }

        public double[] Values { get; }

        public string[] StringValues { get; }

        public string DefaultValue { get; }

        public override double Convert(double rawValue) => rawValue;
    }

    public interface IChannel
    {
        uint Id { get; }

        long Interval { get; }

        DataType DataType { get; }

        ChannelDataSourceType DataSource { get; }
    }

    public class Channel : IChannel
    {
        public Channel(uint id, string name, long interval, DataType dataType, ChannelDataSourceType dataSource, string units = "", bool isBigEndian = false)
        {
            this.Id = id;
            this.Name = name;
            this.Interval = interval;
            this.DataType = dataType;
            this.DataSource = dataSource;
            this.Units = units;
            this.IsBigEndian = isBigEndian;
        }

        public uint Id { get; }

        public string Name { get; }

        public long Interval { get; }

        public DataType DataType { get; }

        public ChannelDataSourceType DataSource { get; }

        public string Units { get; }

        public bool IsBigEndian { get; }

        /// <summary>Bytes one sample takes in row data.</summary>
        public int SampleSize => this.DataType == DataType.FloatingPoint32Bit ? 4 : 8;

        public double Decode(byte[] data, int offset)
        {
            var bytes = new byte[this.SampleSize];
            Array.Copy(data, offset, bytes, 0, bytes.Length);
            if (this.IsBigEndian == BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return this.DataType == DataType.FloatingPoint32Bit ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
        }
    }

    public enum ParameterType
    {
        Normal,
        Derived,
        Function
    }

    public class AvailabilityChangedEventArgs : EventArgs
    {
        public AvailabilityChangedEventArgs(bool available)
        {
            this.Available = available;
        }

        public bool Available { get; }
    }

    public abstract class ParameterBase
    {
        private bool available = true;

        protected ParameterBase(string identifier, string name, string description)
        {
            this.Identifier = identifier;
            this.Name = name;
            this.Description = description;
        }

        public event EventHandler<AvailabilityChangedEventArgs> AvailabilityChanged;

        public event EventHandler UnderlyingDataSourceChanged;

        public string Identifier { get; }

        public string Name { get; }

        public string Description { get; }

        public string ApplicationName { get; set; }

        public short BitShift { get; set; }

        public ByteOrderType ByteOrder { get; set; } = ByteOrderType.Unknown;

        public virtual bool CanRecalculate => false;

        public string ConversionFunctionName { get; set; }

        public uint DataBitMask { get; set; } = uint.MaxValue;

        public uint ErrorBitmask { get; set; }

        public string FormatOverride { get; set; }

        public IReadOnlyList<string> GroupIdentifiers { get; set; } = new List<string>();

        public double MaximumValue { get; set; }

        public double MinimumValue { get; set; }

        public double WarningMaximumValue { get; set; }

        public double WarningMinimumValue { get; set; }

        public bool ShowInBrowser { get; set; } = true;

        public string Unit { get; set; }

        public ParameterType ParameterType { get; set; } = ParameterType.Normal;

        public bool Available
        {
            get => this.available;
            set
            {
                if (this.available == value)
                {
                    return;
                }

                this.available = value;
                this.AvailabilityChanged?.Invoke(this, new AvailabilityChangedEventArgs(value));
            }
        }

        /// <summary>The session the parameter belongs to, set when its configuration is committed.</summary>
        public Session Session { get; internal set; }

        public virtual void Recalculate()
        {
            this.OnUnderlyingDataSourceChanged();
        }

        /// <summary>The parameter's engineering values in the session.</summary>
        public abstract Series GetSeries(Session session);

        protected internal void OnUnderlyingDataSourceChanged()
        {
            this.UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ChannelBasedParameter : ParameterBase
    {
        public ChannelBasedParameter(string identifier, string name, string description, IList<uint> channelIds)
            : base(identifier, name, description)
        {
            this.ChannelIds = channelIds ?? new List<uint>();
        }

        public IList<uint> ChannelIds { get; }

        /// <summary>The channels of the parameter, once its session knows them.</summary>
        public IReadOnlyList<IChannel> Channels =>
            this.Session == null ? null : this.ChannelIds.Select(id => (IChannel)this.Session.GetChannel(id)).Where(c => c != null).ToList();

        /// <summary>The samples of the first channel, masked, shifted and put through the parameter's conversion.</summary>
        public override Series GetSeries(Session session)
        {
            if (this.ChannelIds.Count == 0)
            {
                return Series.Empty;
            }

            var (timestamps, raw) = session.GetChannelData(this.ChannelIds[0]).Snapshot();
            var conversion = string.IsNullOrEmpty(this.ConversionFunctionName) ? null : session.GetConversion(this.ConversionFunctionName);
            var values = new double[raw.Length];
            var masked = this.DataBitMask != uint.MaxValue || this.BitShift != 0;
            for (var i = 0; i < raw.Length; i++)
            {
                var value = raw[i];
                if (masked && value >= 0 && value <= ulong.MaxValue)
                {
                    var bits = (ulong)value & this.DataBitMask;
                    bits = this.BitShift >= 0 ? bits >> this.BitShift : bits << -this.BitShift;
                    value = bits;
                }

                values[i] = conversion?.Convert(value) ?? value;
            }

            return new Series(timestamps, values);
        }
    }

    public class Parameter : ChannelBasedParameter
    {
        /// <summary>A stored parameter read back; its other values are set by the reader.</summary>
        internal Parameter(string identifier, string name, string description, IList<uint> channelIds)
            : base(identifier, name, description, channelIds)
        {
        }

        public Parameter(
            string identifier,
            string name,
            string description,
            double maximumValue,
            double minimumValue,
            double warningMax,
            double warningMin,
            ulong groupStartBit,
            ulong groupSizeBits,
            ulong groupSlotBit,
            string conversionIdentifier,
            IList<string> preferredParameterGroups,
            uint mainChannelId,
            string applicationGroupIdentifier = null)
            : base(identifier, name, description, new List<uint> { mainChannelId })
        {
            this.MaximumValue = maximumValue;
            this.MinimumValue = minimumValue;
            this.WarningMaximumValue = warningMax;
            this.WarningMinimumValue = warningMin;
            this.ConversionFunctionName = conversionIdentifier;
            this.GroupIdentifiers = preferredParameterGroups?.ToList() ?? new List<string>();
            this.ApplicationName = applicationGroupIdentifier;
        }

        public Parameter(
            string identifier,
            string name,
            string description,
            double maximumValue,
            double minimumValue,
            double warningMax,
            double warningMin,
            ulong groupStartBit,
            ulong groupSizeBits,
            ulong groupSlotBit,
            string conversionIdentifier,
            IList<string> preferredParameterGroups,
            IList<uint> channelIds,
            string applicationGroupIdentifier,
            string formatOverride)
            : base(identifier, name, description, channelIds)
        {
            this.MaximumValue = maximumValue;
            this.MinimumValue = minimumValue;
            this.WarningMaximumValue = warningMax;
            this.WarningMinimumValue = warningMin;
            this.ConversionFunctionName = conversionIdentifier;
            this.GroupIdentifiers = preferredParameterGroups?.ToList() ?? new List<string>();
            this.ApplicationName = applicationGroupIdentifier;
            this.FormatOverride = formatOverride;
        }
    }

    public class EventDefinition
    {
        public EventDefinition(int eventDefinitionId, string description, EventPriorityType priority, IList<string> conversionFunctionNames, string groupName)
        {
            this.EventDefinitionId = eventDefinitionId;
            this.Description = description;
            this.Priority = priority;
            this.ConversionFunctionNames = conversionFunctionNames ?? new List<string>();
            this.GroupName = groupName;
        }

        public int EventDefinitionId { get; }

        public string Description { get; }

        public EventPriorityType Priority { get; }

        public IList<string> ConversionFunctionNames { get; }

        public string GroupName { get; }
    }

    public class Event
    {
        public Event(int eventDefinitionKey, string groupName, long timeStamp, IList<double> rawData, IList<double> convertedData, bool isEditable, string statusText)
        {
            this.EventDefinitionKey = eventDefinitionKey;
            this.GroupName = groupName;
            this.TimeStamp = timeStamp;
            this.RawData = rawData ?? new List<double>();
            this.ConvertedData = convertedData ?? new List<double>();
            this.IsEditable = isEditable;
            this.StatusText = statusText;
        }

        public int EventDefinitionKey { get; }

        public string GroupName { get; }

        public long TimeStamp { get; }

        public IList<double> RawData { get; }

        public IList<double> ConvertedData { get; }

        public bool IsEditable { get; }

        public string StatusText { get; }
    }

    public class ErrorDefinition
    {
        public ErrorDefinition(string errorDefinitionName, string group, string text, string currentErrorIdentifier, string loggedErrorIdentifier, int bit)
        {
            this.ErrorDefinitionName = errorDefinitionName;
            this.Group = group;
            this.Text = text;
            this.CurrentErrorIdentifier = currentErrorIdentifier;
            this.LoggedErrorIdentifier = loggedErrorIdentifier;
            this.Bit = bit;
        }

        public string ErrorDefinitionName { get; }

        public string Group { get; }

        public string Text { get; }

        public string CurrentErrorIdentifier { get; }

        public string LoggedErrorIdentifier { get; }

        public int Bit { get; }
    }

    public class ErrorData
    {
        public ErrorData(string name, string description, string groupName, long firstOccurrenceTimestamp)
        {
            this.Name = name;
            this.Description = description;
            this.GroupName = groupName;
            this.FirstOccurrenceTimestamp = firstOccurrenceTimestamp;
        }

        public string Name { get; }

        public string Description { get; }

        public string GroupName { get; }

        public long FirstOccurrenceTimestamp { get; }

        public IDictionary<long, ErrorStatusType> TimestampAndStatusSeries { get; set; }
    }

    public class Constant
    {
        public Constant(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class ExtendedAssociate
    {
        public ExtendedAssociate(SessionKey sessionKey, string associateGroup, int version, string associatedName)
        {
            this.SessionKey = sessionKey;
            this.AssociateGroup = associateGroup;
            this.Version = version;
            this.AssociatedName = associatedName;
        }

        public SessionKey SessionKey { get; }

        public string AssociateGroup { get; }

        public int Version { get; }

        public string AssociatedName { get; }
    }
}

namespace MESL.SqlRace.Domain.Collections
{
    public interface ILap
    {
        long StartTime { get; }

        long? EndTime { get; set; }

        short Number { get; set; }

        string Name { get; set; }
    }
}

namespace MESL.SqlRace.Domain.Repositories.CAN
{
    using System;

    public class CanInstance
    {
        public CanInstance(ushort busId, uint canId, long timestamp, byte[] message, byte isReceived)
        {
            this.BusId = busId;
            this.CanId = canId;
            this.Timestamp = timestamp;
            this.Message = message;
            this.IsReceived = isReceived;
            this.UniqueCanDataKey = Guid.NewGuid();
        }

        public ushort BusId { get; }

        public uint CanId { get; }

        public long Timestamp { get; }

        public byte[] Message { get; }

        public byte IsReceived { get; }

        public Guid UniqueCanDataKey { get; }
    }
}
