/*
 * Wraps a parameter adapter and keeps a local snapshot of its properties: the constructor
 * subscribes to the adapter's availability and data-source events, then copies everything across
 * through SyncWithParameterAdapter. Availability changes from the adapter go through the
 * IsAvailable setter, which raises IsAvailableChanged only on a real change. When the underlying
 * data source changes, the snapshot is refreshed only for available function parameters, but
 * UnderlyingDataSourceChanged is raised every time. SetConversion lets callers replace the
 * conversion, format string and units; any later sync overwrites units and format string from the
 * adapter again. Disposal removes both subscriptions.
 */
using System.Diagnostics;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [DebuggerDisplay("Parameter {Name}")]
    class Parameter : DisposableBase, IParameterInternal
    {
        public event EventHandler<IsAvailableChangedEventArgs> IsAvailableChanged;

        public event EventHandler UnderlyingDataSourceChanged;

        /// <summary>
        /// Public field holding the adapter every synced property is read from and that Recalculate
        /// forwards to.
        /// </summary>
        public readonly IParameterAdapter ParameterAdapter;

        /// <summary>
        /// Backing field for IsAvailable; it starts false and the constructor's sync sets it from
        /// the adapter.
        /// </summary>
        private bool isAvailable;

        /// <summary>
        /// Subscribing before syncing means an availability change raised by the adapter while or
        /// after the first snapshot is taken still reaches this instance.
        /// </summary>
        public Parameter(IParameterAdapter parameterAdapter)
        {
            ParameterAdapter = parameterAdapter;
            SubscribeToEvents();

            SyncWithParameterAdapter();
        }


        public string ApplicationName { get; private set; }

        public short BitShift { get; private set; }

        public string BitShiftDirection { get; private set; }

        public string ByteOrder { get; private set; }

        public bool CanRecalculate { get; private set; }

        /// <summary>
        /// Not filled by the sync, so it keeps whatever a caller assigns; SessionIdentifier and
        /// SlotColor behave the same way.
        /// </summary>
        public CompositeSessionKey CompositeSessionKey { get; set; }

        public IConversion Conversion { get; protected set; }

        public string DataBitMask { get; private set; }

        public string DataSource { get; private set; }

        public string DataType { get; private set; }

        public string Description { get;  private set; }

        public int DisplayIndex { get;  private set; }

        public string ErrorBitMask { get;  private set; }

        public string FdlFunctionCode { get; private set; }

        /// <summary>
        /// Set from the adapter's FormatOverride on every sync and by SetConversion; whichever ran
        /// last wins.
        /// </summary>
        public string FormatString { get; set; }

        public IReadOnlyList<string> GroupIdentifiers { get; private set; }

        public string Identifier { get; protected set; }

        public Guid InstanceIdentifier { get; private set; }

        public long Interval { get; private set; }

        public bool IsAvailable
        {
            get => isAvailable;
            private set
            {
                // Equal values return early, so repeated syncs with unchanged availability raise
                // nothing and listeners see only real transitions.
                if (isAvailable == value) return;
                isAvailable = value;

                var args = new IsAvailableChangedEventArgs(isAvailable);
                IsAvailableChanged?.Invoke(this, args);
            }
        }

        public bool IsFdlFunction { get; private set; }

        public bool IsFunction { get; private set; }

        public bool IsSlowRow { get; private set; }

        public bool IsVirtual { get; private set; }

        public double Maximum { get; private set; }

        public double MaximumFrequency { get;  private set; }

        public double Minimum { get;  private set; }

        public double MinimumFrequency { get;  private set; }

        public string Name { get; protected set; }

        public ParameterStateFlags ParameterStateFlags { get; private set; }

        public string SessionIdentifier { get; set; }

        public string ShortIdentifier { get; private set; }

        public bool ShowInBrowser { get; private set; }

        public string SlotColor { get; set; }

        public string Units { get; set; }

        public void Recalculate()
        {
            ParameterAdapter.Recalculate();
        }

        /// <summary>
        /// A null or empty override falls back to the conversion's own format string; for example
        /// an override of "" with a conversion format of "0.00" gives "0.00". Units are left
        /// untouched by this overload.
        /// </summary>
        public void SetConversion(IConversion conversion, string formatOverride)
        {
            Conversion = conversion;
            FormatString = string.IsNullOrEmpty(formatOverride) ? conversion.FormatString : formatOverride;
        }

        /// <summary>
        /// Applies the same fallback to units as to the format: a null or empty units argument
        /// takes the conversion's units.
        /// </summary>
        public void SetConversion(IConversion conversion, string formatOverride, string units)
        {
            Conversion = conversion;
            Units = string.IsNullOrEmpty(units) ? conversion.Units : units;
            FormatString = string.IsNullOrEmpty(formatOverride) ? conversion.FormatString : formatOverride;
        }


        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
        }


        /// <summary>
        /// Formats a mask as lower-case hex padded to the width the data type names, matched
        /// case-insensitively: a type ending in 16Bit keeps the low 16 bits as four digits, 32Bit
        /// keeps all eight, and every other type keeps only the low byte. For example mask 0x1234
        /// gives "0x1234" for a 16Bit type and "0x34" for any type ending in neither.
        /// </summary>
        private string ConvertBitMaskForDataType(uint mask, string dataType)
        {
            if (dataType.EndsWith("16Bit", StringComparison.OrdinalIgnoreCase))
                return string.Format("0x{0:x4}", (ushort)mask);

            if (dataType.EndsWith("32Bit", StringComparison.OrdinalIgnoreCase))
                return string.Format("0x{0:x8}", mask);

            return string.Format("0x{0:x2}", (byte)mask);
        }

        /// <summary>
        /// Keeps the text before the first colon, or the whole identifier when there is no colon;
        /// for example "abc:1" gives "abc" and ":x" gives an empty string. A null or empty
        /// Identifier leaves i at -1, so the result is Identifier as it stands.
        /// </summary>
        private void GenerateShortIdentifier()
        {
            var i = -1;

            if (string.IsNullOrEmpty(Identifier)) 
                ShortIdentifier = string.Empty;
            else
                i = Identifier.IndexOf(':');

            ShortIdentifier = i == -1 ? Identifier : Identifier.Substring(0, i);
        }

        private void HandleIsAvailableChanged(object sender, IsAvailableChangedEventArgs args)
        {
            IsAvailable = args.Available;
        }

        /// <summary>
        /// The snapshot is refreshed only when the parameter is both available and a function;
        /// other parameters keep their old values, but listeners are notified either way.
        /// </summary>
        private void HandleParameterUnderlyingDataSourceChanged(object sender, EventArgs args)
        {
            if (IsAvailable && IsFunction)
            {
                SyncWithParameterAdapter();
            }
            UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SubscribeToEvents()
        {
            ParameterAdapter.AvailabilityChanged += HandleIsAvailableChanged;
            ParameterAdapter.UnderlyingDataSourceChanged += HandleParameterUnderlyingDataSourceChanged;
        }

        private void SyncWithParameterAdapter()
        {
            Description = ParameterAdapter.Description;
            GroupIdentifiers = ParameterAdapter.GroupIdentifiers;
            Identifier = ParameterAdapter.Identifier;
            ApplicationName = ParameterAdapter.ApplicationName;
            Interval = ParameterAdapter.Interval;
            IsSlowRow = ParameterAdapter.IsSlowRow;
            Maximum = ParameterAdapter.MaximumValue;
            Minimum = ParameterAdapter.MinimumValue;
            InstanceIdentifier = ParameterAdapter.InstanceIdentifier;
            Name = ParameterAdapter.Name;
            // Both masks are converted using the adapter's DataType directly, so their width does
            // not depend on the local DataType assignment that follows.
            DataBitMask = ConvertBitMaskForDataType(ParameterAdapter.DataBitMask, ParameterAdapter.DataType);
            DataType = ParameterAdapter.DataType;
            DataSource = ParameterAdapter.DataSource;
            ErrorBitMask = ConvertBitMaskForDataType(ParameterAdapter.ErrorBitMask, ParameterAdapter.DataType);
            BitShift = ParameterAdapter.BitShift;
            BitShiftDirection = ParameterAdapter.BitShiftDirection;
            ByteOrder = ParameterAdapter.ByteOrder;
            IsFunction = ParameterAdapter.IsFunction;
            IsFdlFunction = ParameterAdapter.IsFdlFunction;
            FdlFunctionCode = ParameterAdapter.FdlFunctionCode;
            IsVirtual = ParameterAdapter.IsVirtual;
            // Going through the IsAvailable setter raises IsAvailableChanged when the adapter's
            // availability differs from the current value.
            IsAvailable = ParameterAdapter.Available;
            CanRecalculate = ParameterAdapter.CanRecalculate;
            ShowInBrowser = ParameterAdapter.ShowInBrowser;
            // Units and FormatString are overwritten here, replacing anything set earlier by
            // SetConversion.
            Units = ParameterAdapter.Units;
            FormatString = ParameterAdapter.FormatOverride;
            MaximumFrequency = ParameterAdapter.MaximumFrequency;
            MinimumFrequency = ParameterAdapter.MinimumFrequency;

            // Runs last because it reads the Identifier assigned above.
            GenerateShortIdentifier();
        }

        /// <summary>
        /// Detaches the same two handlers SubscribeToEvents attached, so the adapter's events no
        /// longer reference this instance.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            ParameterAdapter.AvailabilityChanged -= HandleIsAvailableChanged;
            ParameterAdapter.UnderlyingDataSourceChanged -= HandleParameterUnderlyingDataSourceChanged;
        }
    }
}
