/*
 * Mirrors a ParameterBase as flat properties. SyncWithParameter copies the scalar values, works
 * out the function and virtual flags, then calls RefreshChannels. RefreshChannels derives
 * DataType, DataSource, Interval, IsSlowRow and the frequency range from the parameter's channels.
 * Syncing runs at construction and again when the underlying data source changes while the
 * parameter is both available and a function. Availability changes arrive through a handler that
 * goes through the Available setter, so AvailabilityChanged is raised only when the value actually
 * flips.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.ObjectPool;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain;
using Math = System.Math;
using MESL.SqlRace.Enumerators;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Adapter for the UtilityDataProcessing (UDP) Parameter within MESL.SqlRace.Domain.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class ParameterAdapter: IParameterAdapter
    {
        #region Constants

        /// <summary>
        /// The arguments are the source name, the frequency in Hz or "?", the id masked to its low
        /// 12 bits, the full id, and a separator that is empty after the last channel.
        /// </summary>
        private const string ChannelDetailsFormatString = "{0} - Frequency = {1} Hz, Channel ID = {2}, SQL Race Channel ID = {3}{4}";
        private const string DataSourcePeriodic = "DATALab Memory";
        private const string DataSourceRowData = "Row Data";
        private const string DataSourceSubSampledPeriodic = "DATALab Memory (Sub Sampled)";
        private const string DataSourceSynchro = "Synchro Data";
        private const string DataSourceUnknown = "(Unknown source)";
        private const string DataSourceVirtual = "Virtual";
        private const string DataSourceFunction = "Function";
        private const string FunctionScriptType = "Script type: ";
        private const string FunctionScriptCode = "Script code: ";
        private const string BitShiftDirectionNone = "None";
        private const string BitShiftDirectionLeft = "Left";
        private const string BitShiftDirectionRight = "Right";
        /// <summary>
        /// Keeps the low 12 bits of a channel id. For example, 0x12345 masks to 0x345, which is
        /// 837.
        /// </summary>
        private const int Star2ParameterIdMask = 0xFFF;

        #endregion

        #region Fields

        /// <summary>
        /// The wrapped parameter. Its event handlers are attached in the constructor, and this
        /// class contains no code that removes them.
        /// </summary>
        public readonly ParameterBase Parameter;
        private bool available;

        #endregion

        #region Constructors

        public ParameterAdapter(ParameterBase parameter)
        {
            Parameter = parameter;

            // Subscribe to parameter events.
            Parameter.AvailabilityChanged += HandleParameterAvailabilityChanged;
            Parameter.UnderlyingDataSourceChanged += HandleParameterUnderlyingDataSourceChanged;

            // A fresh Guid per adapter, so two adapters over the same parameter still have
            // different InstanceIdentifier values.
            InstanceIdentifier = Guid.NewGuid();

            // Sync properties.
            SyncWithParameter();
        }

        #endregion

        #region Events

        #region IParameter Members

        public event EventHandler<IsAvailableChangedEventArgs> AvailabilityChanged;

        public event EventHandler UnderlyingDataSourceChanged;

        #endregion

        #endregion

        #region Properties

        #region IParameter Members

        /// <inheritdoc cref="IParameter.ApplicationName" />
        public string ApplicationName { get; private set; }

        /// <inheritdoc cref="IParameter.Available" />
        public bool Available
        {
            get => available;
            private set
            {
                // No event is raised for an unchanged value. During construction no handler is
                // attached yet, so the first sync raises nothing.
                if (available == value)
                {
                    return;
                }

                available = value;

                AvailabilityChanged?.Invoke(this, new IsAvailableChangedEventArgs(available));
            }
        }

        /// <inheritdoc cref="IParameter.BitShift" />
        public short BitShift { get; private set; }

        /// <inheritdoc cref="IParameter.BitShiftDirection" />
        public string BitShiftDirection { get; private set; }

        /// <inheritdoc cref="IParameter.ByteOrder" />
        public string ByteOrder { get; private set; }

        /// <inheritdoc cref="IParameter.CanRecalculate" />
        public bool CanRecalculate { get; private set; }

        /// <inheritdoc cref="IParameter.ConversionFunctionName" />
        public string ConversionFunctionName { get; private set; }

        /// <inheritdoc cref="IParameter.DataBitMask" />
        public uint DataBitMask { get; private set; }

        /// <inheritdoc cref="IParameter.DataSource" />
        public string DataSource { get; private set; }

        /// <inheritdoc cref="IParameter.DataType" />
        public string DataType { get; private set; }

        /// <inheritdoc cref="IParameter.Description" />
        public string Description { get; private set; }

        /// <inheritdoc cref="IParameter.ErrorBitMask" />
        public uint ErrorBitMask { get; private set; }

        /// <inheritdoc cref="IParameter.FormatOverride" />
        public string FormatOverride { get; private set; }

        /// <inheritdoc cref="IParameter.GroupIdentifiers" />
        public IReadOnlyList<string> GroupIdentifiers { get; private set; }

        /// <inheritdoc cref="IParameter.Identifier" />
        public virtual string Identifier { get; protected set; }

        /// <inheritdoc cref="IParameter.InstanceIdentifier" />
        public Guid InstanceIdentifier { get; set; }

        /// <inheritdoc cref="IParameter.Interval" />
        public long Interval { get; private set; }

        /// <inheritdoc cref="IParameter.IsFunction" />
        public bool IsFunction { get; private set; }

        /// <inheritdoc cref="IParameter.IsFdlFunction" />
        public bool IsFdlFunction { get; private set; }

        /// <inheritdoc cref="IParameter.FdlFunctionCode" />
        public string FdlFunctionCode { get; private set; }

        /// <inheritdoc cref="IParameter.IsSlowRow" />
        public bool IsSlowRow { get; private set; }

        /// <inheritdoc cref="IParameter.IsVirtual" />
        public bool IsVirtual { get; private set; }

        /// <inheritdoc cref="IParameter.MaximumValue" />
        public double MaximumValue { get; private set; }

        /// <inheritdoc cref="IParameter.MinimumValue" />
        public double MinimumValue { get; private set; }

        /// <inheritdoc cref="IParameter.Name" />
        public string Name { get; protected set; }

        /// <inheritdoc cref="IParameter.ShortIdentifier" />
        public string ShortIdentifier { get; private set; }

        /// <inheritdoc cref="IParameter.ShowInBrowser" />
        public bool ShowInBrowser { get; private set; }

        /// <inheritdoc cref="IParameter.WarningMaximumValue" />
        public double WarningMaximumValue { get; private set; }

        /// <inheritdoc cref="IParameter.WarningMinimumValue" />
        public double WarningMinimumValue { get; private set; }

        /// <inheritdoc cref="IParameter.Units" />
        public string Units { get; private set; }

        /// <inheritdoc cref="IParameter.MinimumFrequency" />
        public double MinimumFrequency { get; set; }

        /// <inheritdoc cref="IParameter.MaximumFrequency" />
        public double MaximumFrequency { get; set; }

        #endregion

        #endregion

        #region Methods

        #region IParameter Members

        /// <inheritdoc cref="IParameter.Recalculate" />
        public void Recalculate() { Parameter.Recalculate(); }

        /// <inheritdoc cref="IParameter.RefreshApplicationGroups" />
        public void RefreshApplicationGroups() { GroupIdentifiers = Parameter.GroupIdentifiers; }

        /// <inheritdoc cref="IParameter.RefreshChannels" />
        public void RefreshChannels()
        {
            // A parameter that is not a Parameter gets a DataType label chosen by kind: Function,
            // then Virtual, else Unknown. DataSource, Interval and the frequencies are left as
            // they were.
            if (!(Parameter is Parameter regularParam))
            {
                if (IsFunction)
                {
                    DataType = DataSourceFunction;
                }
                else if (IsVirtual)
                {
                    DataType = DataSourceVirtual;
                }
                else
                {
                    DataType = DataSourceUnknown;
                }

                return;
            }

            var channels = ((ChannelBasedParameter)regularParam).Channels;
            if (channels == null)
            {
                DataType = DataSourceUnknown;
                return;
            }

            // These run before the empty check. With zero channels, DataSource ends up as an empty
            // string and MinimumFrequency and MaximumFrequency stay at double.MaxValue and
            // double.MinValue.
            DataSource = GetDataSource();
            SetMinMaxFrequncy();
            var count = channels.Count;

            if (count == 0)
            {
                DataType = DataSourceVirtual;
                return;
            }

            // The seed of long.MaxValue lets Math.Min pick the smallest interval. IsSlowRow stays
            // true only if every channel is RowData.
            Interval = long.MaxValue;
            IsSlowRow = true;

            IChannel channel = null;

            // Take RowData at 500000000, DatalabMemory at 1000000 and Subsample at 4000000.
            // Interval becomes 1000000 and IsSlowRow becomes false, because RowData channels are
            // left out of the minimum.
            for (var i = 0; i < count; ++i)
            {
                var stIcc = channels[i];
                if (i == 0)
                {
                    channel = stIcc;
                }

                if (stIcc.DataSource != ChannelDataSourceType.RowData)
                {
                    Interval = Math.Min(Interval, stIcc.Interval);
                    IsSlowRow = false;
                }
            }

            // If we have a slow row, we tend to prefer DisplayInterval = 0
            if (IsSlowRow)
            {
                // When every channel is RowData, Interval is 0 instead of long.MaxValue.
                Interval = 0;
            }

            // DataType comes from the first channel only, whatever the types of the others.
            DataType = channel?.DataType.ToString() ?? DataSourceUnknown;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Frequencies are 1e9 divided by the interval, truncated to a whole number, so intervals
        /// are treated as nanoseconds to give Hz.
        /// </summary>
        private void SetMinMaxFrequncy()
        {
            var regularParameter = Parameter as Parameter;

            // A non-Parameter, or one with null channels, returns before the reset, so earlier
            // MinimumFrequency and MaximumFrequency values stay.
            if (!(((ChannelBasedParameter)regularParameter)?.Channels is IReadOnlyList<IChannel> channels))
            {
                return;
            }

            var count = channels.Count;

            MinimumFrequency = double.MaxValue;
            MaximumFrequency = double.MinValue;

            for (var i = 0; i < count; ++i)
            {
                var channel = channels[i];

                // Zero-interval channels are skipped. If every interval is zero, the range stays
                // at double.MaxValue and double.MinValue.
                if (channel.Interval != 0)
                {
                    // An interval of 1000000 gives 1000 Hz. An interval of 3 gives 333333333.33,
                    // truncated to 333333333 by the long cast.
                    double channelFrequency = (long)(1.0E9 / channel.Interval);

                    if (channelFrequency < MinimumFrequency)
                    {
                        MinimumFrequency = channelFrequency;
                    }

                    if (channelFrequency > MaximumFrequency)
                    {
                        MaximumFrequency = channelFrequency;
                    }
                }
            }
        }

        private void AppendChannelDetails(StringBuilder source, Parameter param)
        {
            if (param == null)
            {
                return;
            }

            var channels = ((ChannelBasedParameter)param).Channels;
            if (channels == null)
            {
                return;
            }

            var count = channels.Count;
            for (var i = 0; i < count; ++i)
            {
                var stIcc = channels[i];
                // Each channel is appended in order with ", " between entries and no line break. A
                // zero interval prints "?" instead of a frequency.
                source.AppendFormat(ChannelDetailsFormatString, ConvertDataSource(stIcc.DataSource), stIcc.Interval == 0 ? "?" : ((long)(1.0E9 / stIcc.Interval)).ToString(CultureInfo.InvariantCulture), (stIcc.Id & Star2ParameterIdMask).ToString(), stIcc.Id, i < count - 1 ? ", " : string.Empty);
            }
        }

        /// <summary>
        /// Writes two lines: the script language, then the full function code.
        /// </summary>
        private void AppendFunctionDetails(StringBuilder source, VirtualParameter virtualParameter)
        {
            source.Append(FunctionScriptType);
            source.AppendLine(virtualParameter.LanguageType.ToString());
            source.Append(FunctionScriptCode);
            source.AppendLine(virtualParameter.FunctionCode);
        }

        /// <summary>
        /// Maps each known channel source to its display label. Any other value gives "(Unknown
        /// source)".
        /// </summary>
        private string ConvertDataSource(ChannelDataSourceType sourceType)
        {
            switch (sourceType)
            {
                case ChannelDataSourceType.DatalabMemory:
                    return DataSourcePeriodic;

                case ChannelDataSourceType.RowData:
                    return DataSourceRowData;

                case ChannelDataSourceType.Subsample:
                    return DataSourceSubSampledPeriodic;

                case ChannelDataSourceType.SynchroData:
                    return DataSourceSynchro;

                default:
                    return DataSourceUnknown;
            }
        }

        /// <summary>
        /// A positive shift reads as Right and a negative one as Left. The magnitude is stored
        /// separately in BitShift via Math.Abs, which throws OverflowException for short.MinValue.
        /// </summary>
        private string GetBitShiftDirection(short bitShift)
        {
            if (bitShift == 0)
            {
                return BitShiftDirectionNone;
            }

            if (bitShift >= 0)
            {
                return BitShiftDirectionRight;
            }

            return BitShiftDirectionLeft;
        }

        private string GetDataSource()
        {
            // Only a Parameter or a VirtualParameter adds text. Any other parameter yields an
            // empty string.
            PooledStringBuilder source = PooledStringBuilder.GetInstance();

            if (Parameter is Parameter param)
            {
                AppendChannelDetails(source, param);
            }
            else if (Parameter is VirtualParameter virtualParameter)
            {
                AppendFunctionDetails(source, virtualParameter);
            }

            return source.ToStringAndFree();
        }

        #region Event Handling

        /// <summary>
        /// Routed through the Available setter, so the forwarded event fires only on a real change.
        /// </summary>
        private void HandleParameterAvailabilityChanged(object sender, AvailabilityChangedEventArgs args) { Available = args.Available; }

        private void HandleParameterUnderlyingDataSourceChanged(object sender, EventArgs eventArgs)
        {
            // Resyncs only when the parameter is both available and a function. The event is
            // forwarded in every case, after any resync has finished.
            if (Available && IsFunction)
            {
                SyncWithParameter();
            }

            UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Keeps the text before the first colon, so "abc:def:x" gives "abc". An identifier with no
        /// colon is kept whole, and a null or empty one gives an empty string.
        /// </summary>
        private void SetShortIdentifier()
        {
            if (string.IsNullOrEmpty(Identifier))
            {
                ShortIdentifier = string.Empty;
                return;
            }

            var index = Identifier.IndexOf(':');

            ShortIdentifier = index == -1 ? Identifier : Identifier.Substring(0, index);
        }

        /// <summary>
        /// Order matters here. IsFunction and IsVirtual must be set before RefreshChannels reads
        /// them, and Identifier before SetShortIdentifier uses it. Assigning Available may raise
        /// AvailabilityChanged partway through, before the later properties are updated.
        /// </summary>
        private void SyncWithParameter()
        {
            ApplicationName = Parameter.ApplicationName;
            Available = Parameter.Available;
            BitShift = Math.Abs(Parameter.BitShift);
            BitShiftDirection = GetBitShiftDirection(Parameter.BitShift);
            ByteOrder = Parameter.ByteOrder.ToString();
            CanRecalculate = Parameter.CanRecalculate;
            ConversionFunctionName = Parameter.ConversionFunctionName;
            DataBitMask = Parameter.DataBitMask;
            Description = Parameter.Description;
            ErrorBitMask = Parameter.ErrorBitmask;
            FormatOverride = Parameter.FormatOverride;
            Identifier = Parameter.Identifier;
            IsFunction = Parameter is FunctionParameter;
            // The cast runs only when IsFunction is true, because && short-circuits.
            IsFdlFunction = IsFunction && ((FunctionParameter)Parameter).IsFdlFunction;
            // Non-FDL parameters get an empty string rather than null.
            FdlFunctionCode = IsFdlFunction ? ((FunctionParameter)Parameter).FdlFunctionCode : string.Empty;
            IsVirtual = Parameter is VirtualParameter;
            MaximumValue = Parameter.MaximumValue;
            MinimumValue = Parameter.MinimumValue;
            Name = Parameter.Name;
            ShowInBrowser = Parameter.ShowInBrowser;
            WarningMaximumValue = Parameter.WarningMaximumValue;
            WarningMinimumValue = Parameter.WarningMinimumValue;
            Units = Parameter.Unit;

            RefreshApplicationGroups();
            RefreshChannels();

            SetShortIdentifier();
        }

        #endregion

        #endregion
    }
}
