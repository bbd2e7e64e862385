/*
 * Keeps the display settings and the current data of one parameter for one composite session. Most
 * display settings are read and written through the model's property bag by GetModelValue and
 * SetModelValue, keyed by the calling property's name. RequestData and RefreshSampleData send data
 * requests to the parameter data repository, and the results come back through SetDataResult and
 * SetSampleDataResult. ReplaceResult holds each result under resultLock, and UpdateValue then
 * works out the value at the cursor Point. Cursor moves reach UpdateValue through a throttle.
 * Statistics are kept in a concurrent dictionary, while the statistic level set and end-of-session
 * list are guarded by statisticsLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    /// <summary>
    /// Display and data state of one parameter of one composite session. Display settings live in
    /// the parameter model's property bag, so they are saved with the workbook; data arrives
    /// through the parameter data repository and is held ref-counted until replaced.
    /// </summary>
    internal sealed class ParameterController : IParameterController
    {
        /// <summary>
        /// Used when the model has no value stored. NumberOfDisplayCharacters clamps it, and any
        /// value it is given, to MaxDisplayCharactersLimit.
        /// </summary>
        private const int DefaultNumberOfDisplayCharacters = 10;
        /// <summary>
        /// Upper bound used when the model has no stored limit. Lowering the stored limit later
        /// also lowers NumberOfDisplayCharacters.
        /// </summary>
        private const int DefaultMaxDisplayCharactersLimit = 50;

        private readonly IDataRangeFactory dataRangeFactory;
        private readonly IDataRepository dataRepository;
        private readonly IDataValueFormattingService dataValueFormattingService;
        private readonly IFormatStringConverter formatStringConverter;
        private readonly ILogger logger;
        private readonly IModelController modelController;
        private readonly IParameterDataRepository parameterDataRepository;
        private readonly IScopeIdentity parentScopeIdentity;
        private readonly ISignalBus signalBus;
        private readonly Workbook workbook;
        /// <summary>
        /// Runs each posted action, at most once per 20 ms interval. It is paused and resumed
        /// together with data retrieval and disposed in Dispose.
        /// </summary>
        private readonly IInvalidateThrottle<Action> valueUpdateThrottle;
        /// <summary>
        /// Guards dataResult and sampleDataResult. Every swap, every Lock handed to a caller and
        /// every read in UpdateValue happens under it, so a result cannot be unlocked while it is
        /// being read.
        /// </summary>
        private readonly object resultLock = new object();
        /// <summary>
        /// Guards statisticLevels and eosStatistics only. The Statistics dictionary is concurrent
        /// and is changed outside this lock.
        /// </summary>
        private readonly object statisticsLock = new object();
        private readonly HashSet<StatisticLevel> statisticLevels = new HashSet<StatisticLevel>();
        private readonly List<IEosStatistic> eosStatistics = new List<IEosStatistic>();

        private IParameter parameter;
        private ParameterModel model;
        /// <summary>
        /// Each held result carries one Lock taken by ReplaceResult and released when a newer
        /// result or null replaces it.
        /// </summary>
        private IDataResult dataResult;
        private ISampleDataResult sampleDataResult;
        private IXAxisMappingInstance axisMappingInstance;
        private CompositeSessionKey compositeSessionKey;
        private AtlasColor defaultColor;
        /// <summary>
        /// Value, status and formatted text change together, and only in SetValueAndStatus.
        /// </summary>
        private object value;
        private DataStatusType valueStatus;
        private string formattedValue = string.Empty;
        /// <summary>
        /// NaN when there is no reference range or no reference sample. UpdateValue sets it on
        /// every run.
        /// </summary>
        private double referenceCursorDelta = double.NaN;
        private long currentSampleTime;
        private long start;
        private long end;
        private long point;
        private int sampleCount;
        private bool isHighlighted;
        private bool isPrimary;
        private bool isSelected;
        private bool isSynchronisedFromWorkbook;
        /// <summary>
        /// The availability last reported, so IsAvailableChanged fires only on a real transition
        /// and not on every parameter event.
        /// </summary>
        private bool wasAvailable;
        private bool isDisposed;
        /// <summary>
        /// Nesting count for PauseDataRetrieval and ResumeDataRetrieval. CanRequestData refuses
        /// requests while it is above zero.
        /// </summary>
        private int pauseCount;
        /// <summary>
        /// Null means no local override, so the getter falls back to the parameter's flags.
        /// </summary>
        private ParameterStateFlags? parameterStateFlags;
        private ParameterStateDisplayMode parameterStateDisplayMode;
        private PropertyLevel minimumPropertyLevel;
        private IDataRange referenceRange;
        private IDataRange statisticsRequestLapRange;
        private IDataRange statisticsRequestSessionRange;
        private ConcurrentDictionary<StatisticLevel, IStatistics> statistics = new ConcurrentDictionary<StatisticLevel, IStatistics>();

        /// <summary>
        /// Both parameter and parameterModel may be null. A null parameter gives a controller that
        /// is never available and sends no requests.
        /// </summary>
        public ParameterController(
            ILogger logger,
            ISignalBus signalBus,
            IParameter parameter,
            IParameterDataRepository parameterDataRepository,
            IDataRepository dataRepository,
            IDataRangeFactory dataRangeFactory,
            IDataValueFormattingService dataValueFormattingService,
            IFormatStringConverter formatStringConverter,
            IInvalidateThrottleFactory invalidateThrottleFactory,
            IScopeIdentity parentScopeIdentity,
            IModelController modelController,
            AtlasColor defaultColor,
            Workbook workbook,
            ParameterModel parameterModel)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.parameterDataRepository = parameterDataRepository;
            this.dataRepository = dataRepository;
            this.dataRangeFactory = dataRangeFactory;
            this.dataValueFormattingService = dataValueFormattingService;
            this.formatStringConverter = formatStringConverter;
            this.parentScopeIdentity = parentScopeIdentity;
            this.modelController = modelController;
            this.defaultColor = defaultColor;
            this.workbook = workbook;

            // A new identity for each controller instance, separate from the parameter's
            // identifier.
            InstanceIdentifier = Guid.NewGuid();
            // Cursor moves come in bursts; the value is worked out at most once per interval.
            valueUpdateThrottle = invalidateThrottleFactory.Create<Action>(action => action(), TimeSpan.FromMilliseconds(20));

            // A controller restored from a workbook keeps the saved model; otherwise the model
            // controller builds a fresh one from the parameter.
            isSynchronisedFromWorkbook = parameterModel != null && workbook != null;
            // The model is chosen in this order: the given model, then one built by the model
            // controller when both the parameter and the model controller exist, then an empty
            // model. The Model setter subscribes to its PropertyChanged. The model must be set
            // before the Color check below and before Identifier is read.
            Model = parameterModel ?? (parameter != null ? modelController?.CreateParameterModel(parameter) : null) ?? new ParameterModel();

            // Stores the parameter and subscribes to its availability and data-source events.
            AttachParameter(parameter);
            if (parameter != null)
            {
                compositeSessionKey = parameter.CompositeSessionKey;
            }

            // A colour saved in the model is kept. A new model gets the default colour written
            // without raising events, so the getter and the saved workbook agree.
            if (!Model.TryGetValue(nameof(Color), out AtlasColor _))
            {
                Model.SetValueWithoutNotify(nameof(Color), defaultColor);
            }

            // Baseline for RaiseAvailabilityChangeIfAny, so construction itself never raises
            // IsAvailableChanged.
            wasAvailable = IsAvailable;
        }

        #region Events

        /// <summary>
        /// Each event that carries ValueChangedEventArgs is raised only after an equality check
        /// between the old and new values, from SetModelValue, SetField or the property's own
        /// setter.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<string>> AdditionalMarkersChanged;
        public event EventHandler Cleared;
        public event EventHandler<ValueChangedEventArgs<bool>> ClipTraceChanged;
        public event EventHandler<ValueChangedEventArgs<AtlasColor>> ColorChanged;
        public event EventHandler<ValueChangedEventArgs<double>> CriticalMaximumChanged;
        public event EventHandler<ValueChangedEventArgs<double>> CriticalMinimumChanged;
        public event EventHandler DataResultChanged;
        public event EventHandler<ValueChangedEventArgs<double>> DisplayMaximumChanged;
        public event EventHandler<ValueChangedEventArgs<double>> DisplayMinimumChanged;
        public event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;
        public event EventHandler Disposed;
        public event EventHandler<ValueChangedEventArgs<object>> DistributionChanged;
        public event EventHandler<ValueChangedEventArgs<int>> DistributionMaximumChanged;
        public event EventHandler<ValueChangedEventArgs<int>> DistributionMinimumChanged;
        /// <summary>
        /// Raised outside statisticsLock, with the statistic that was just stored.
        /// </summary>
        public event EventHandler<IEosStatistic> EosStatisticRequestComplete;
        public event EventHandler<ValueChangedEventArgs<double>> FilterFrequencyChanged;
        public event EventHandler<ValueChangedEventArgs<FilterType>> FilterTypeChanged;
        public event EventHandler<ValueChangedEventArgs<string>> FormatStringChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> InterpolateBetweenSamplesChanged;
        /// <summary>
        /// Raised only from RaiseAvailabilityChangeIfAny, when IsAvailable differs from the last
        /// reported value.
        /// </summary>
        public event EventHandler<IsAvailableChangedEventArgs> IsAvailableChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> IsDifferenceChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> IsHiddenChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> IsHighlightedChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> IsPrimaryChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> LimitLeadingEdgeChanged;
        public event EventHandler<ValueChangedEventArgs<int>> MaxDisplayCharactersLimitChanged;
        /// <summary>
        /// Forwards every PropertyChanged of the current model, including the writes made by
        /// SetModelValue and SetValue.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> ModelPropertyChanged;
        public event EventHandler<ValueChangedEventArgs<string>> NameChanged;
        public event EventHandler<ValueChangedEventArgs<int>> NumberOfDisplayCharactersChanged;
        public event EventHandler<ValueChangedEventArgs<ParameterStateDisplayMode>> ParameterStateDisplayModeChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler SampleDataResultChanged;
        public event EventHandler<ValueChangedEventArgs<SampleMode>> SampleModeChanged;
        public event EventHandler<ValueChangedEventArgs<double>> SampleValueOffsetChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> ShowCornerFrequencyChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> ShowCriticalLimitsChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> ShowUnitsChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> ShowWarningLimitsChanged;
        public event EventHandler<ParameterStatisticDataRequestCompleteEventArgs> StatisticDataRequestComplete;
        public event EventHandler<StatisticLevelEventArgs> StatisticValuesChanged;
        public event EventHandler<ValueChangedEventArgs<TrendType>> TrendTypeChanged;
        public event EventHandler UnderlyingDataSourceChanged;
        public event EventHandler<ValueChangedEventArgs<string>> UnitsChanged;
        public event EventHandler<ValueChangedEventArgs<object>> ValueChanged;
        public event EventHandler<ValueChangedEventArgs<string>> ValueFormatStringChanged;
        public event EventHandler<ValueChangedEventArgs<DataStatusType>> ValueStatusChanged;
        public event EventHandler<ValueChangedEventArgs<double>> WarningMaximumChanged;
        public event EventHandler<ValueChangedEventArgs<double>> WarningMinimumChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> WeightedStatisticsChanged;
        public event EventHandler<ValueChangedEventArgs<ParameterYScaleMode>> YScaleModeChanged;

        #endregion

        #region Identity and underlying parameter

        /// <summary>
        /// The getter reads the model under the key "AdditionalMarkers" through CallerMemberName.
        /// The setter passes the current getter result as the old value, so a value equal to the
        /// default is not stored.
        /// </summary>
        public string AdditionalMarkers
        {
            get => GetModelValue(string.Empty);
            set => SetModelValue(AdditionalMarkers, value, AdditionalMarkersChanged);
        }

        /// <summary>
        /// The parameter's name wins. The model's value covers a controller with no parameter
        /// attached.
        /// </summary>
        public string ApplicationName => parameter?.ApplicationName ?? Model.ApplicationName;

        public IXAxisMappingInstance AxisMappingInstance
        {
            get => axisMappingInstance;
            set
            {
                // Compared by reference, so an equal but distinct instance still replaces the old
                // one and raises PropertyChanged.
                if (ReferenceEquals(axisMappingInstance, value))
                {
                    return;
                }

                axisMappingInstance = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Zero or empty when no parameter is attached; the same holds for the other parameter
        /// pass-throughs below.
        /// </summary>
        public short BitShift => parameter?.BitShift ?? 0;

        public string BitShiftDirection => parameter?.BitShiftDirection ?? string.Empty;

        public string ByteOrder => parameter?.ByteOrder ?? string.Empty;

        /// <summary>
        /// Taken from the parameter in the constructor and in SynchroniseParameter. Every data and
        /// sample request is built with it.
        /// </summary>
        public CompositeSessionKey CompositeSessionKey
        {
            get => compositeSessionKey;
            set
            {
                if (compositeSessionKey == value)
                {
                    return;
                }

                compositeSessionKey = value;
                OnPropertyChanged();
            }
        }

        public IConversion Conversion => parameter?.Conversion;

        /// <summary>
        /// The session parameter's own identifier, which its data access is keyed by; it differs
        /// from Identifier when the set is mapped onto another parameter.
        /// </summary>
        public string DataAccessIdentifier => parameter?.Identifier ?? Identifier;

        public string DataBitMask => parameter?.DataBitMask ?? string.Empty;

        public string DataSource => parameter?.DataSource ?? string.Empty;

        public string DataType => parameter?.DataType ?? string.Empty;

        /// <summary>
        /// May be replaced by SynchroniseParameter. Color and SetColorMode fall back to it.
        /// </summary>
        public AtlasColor DefaultColor => defaultColor;

        /// <summary>
        /// An empty Name falls back to Identifier, which may itself be null.
        /// </summary>
        public string DisplayName => string.IsNullOrEmpty(Name) ? Identifier : Name;

        public string ErrorBitMask => parameter?.ErrorBitMask ?? string.Empty;

        /// <summary>
        /// The identifier with the filter appended, so filtered and unfiltered traces of one
        /// parameter keep separate data.
        /// </summary>
        public string FilteredIdentifier =>
            FilterType == FilterType.None
                ? Identifier
                : string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", Identifier, FilterType, FilterFrequency);

        /// <summary>
        /// Example: DisplayName "Speed" with Units "km/h" and ShowUnits true gives "Speed (km/h)".
        /// Empty units give just "Speed".
        /// </summary>
        public string FormattedName => ShowUnits && !string.IsNullOrEmpty(Units) ? $"{DisplayName} ({Units})" : DisplayName;

        public string FormattedValue => formattedValue;

        /// <summary>
        /// Falls back to DisplayName when no parameter is attached or it has no description.
        /// </summary>
        public string FullDescription => parameter?.Description ?? DisplayName;

        /// <summary>
        /// The model's identifier takes priority over the parameter's, so a controller restored
        /// from a workbook keeps its saved identifier.
        /// </summary>
        public string Identifier => Model.Identifier ?? parameter?.Identifier;

        public Guid InstanceIdentifier { get; }

        public long Interval => parameter?.Interval ?? 0;

        /// <summary>
        /// False after Dispose or with no parameter. IsUnderlyingParameterAvailable below ignores
        /// disposal.
        /// </summary>
        public bool IsAvailable => !isDisposed && parameter != null && parameter.IsAvailable;

        public bool IsFunction => parameter?.IsFunction ?? false;

        public bool IsSynchronisedFromWorkbook => isSynchronisedFromWorkbook;

        public bool IsUnderlyingParameterAvailable => parameter != null && parameter.IsAvailable;

        /// <summary>
        /// A null value is ignored, so after construction Model is never null. Swapping models
        /// moves the PropertyChanged subscription from the old model to the new one.
        /// </summary>
        public ParameterModel Model
        {
            get => model;
            set
            {
                if (ReferenceEquals(model, value) || value == null)
                {
                    return;
                }

                if (model != null)
                {
                    model.PropertyChanged -= HandleModelPropertyChanged;
                }

                model = value;
                model.PropertyChanged += HandleModelPropertyChanged;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            // A name in the model overrides the parameter's name; setting it to null in the model
            // restores the parameter's.
            get => Model.Name ?? parameter?.Name;
            set
            {
                // The old value is the effective name, which may have come from the parameter
                // rather than the model.
                var oldValue = Name;
                if (oldValue == value)
                {
                    return;
                }

                Model.Name = value;
                NameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldValue, value));
                DisplayNameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldValue, DisplayName));
                OnPropertyChanged();
                OnPropertyChanged(nameof(DisplayName));
                OnPropertyChanged(nameof(FormattedName));
            }
        }

        public IParameter Parameter => parameter;

        public ParameterStateFlags ParameterStateFlags
        {
            // Falls back through the local override, then the parameter's flags, then the enum
            // default.
            get => parameterStateFlags ?? parameter?.ParameterStateFlags ?? default;
            set
            {
                // Compares the nullable field with the value, so the first set from null always
                // stores, even when it matches the parameter's flags.
                if (parameterStateFlags == value)
                {
                    return;
                }

                parameterStateFlags = value;
                OnPropertyChanged();
            }
        }

        public Guid ParentInstanceIdentifier { get; set; }

        #endregion

        #region Display settings (stored in the model)

        /// <summary>
        /// The display settings below each read the model by their own property name, with a
        /// default used when nothing is stored. Setters pass the current effective value as the old
        /// value.
        /// </summary>
        public bool ClipTrace
        {
            get => GetModelValue(false);
            set => SetModelValue(ClipTrace, value, ClipTraceChanged);
        }

        public AtlasColor Color
        {
            // The default follows the defaultColor field, which SynchroniseParameter and the
            // constructor can change.
            get => GetModelValue(defaultColor);
            set
            {
                var oldValue = Color;
                if (oldValue == value)
                {
                    return;
                }

                // Writes Model.Color, then SetModelValue stores the value under the "Color" key
                // that the getter reads and raises ColorChanged and PropertyChanged.
                Model.Color = value;
                SetModelValue(oldValue, value, ColorChanged);
            }
        }

        public double CriticalMaximum
        {
            // The critical, display and warning limits default to the parameter's Maximum or
            // Minimum, or 0 with no parameter, until a value is stored.
            get => GetModelValue(parameter?.Maximum ?? 0d);
            set => SetModelValue(CriticalMaximum, value, CriticalMaximumChanged);
        }

        public double CriticalMinimum
        {
            get => GetModelValue(parameter?.Minimum ?? 0d);
            set => SetModelValue(CriticalMinimum, value, CriticalMinimumChanged);
        }

        public double DisplayMaximum
        {
            get => GetModelValue(parameter?.Maximum ?? 0d);
            set => SetModelValue(DisplayMaximum, value, DisplayMaximumChanged);
        }

        public double DisplayMinimum
        {
            get => GetModelValue(parameter?.Minimum ?? 0d);
            set => SetModelValue(DisplayMinimum, value, DisplayMinimumChanged);
        }

        public int DistributionMaximum
        {
            get => GetModelValue(0);
            set => SetModelValue(DistributionMaximum, value, DistributionMaximumChanged);
        }

        public int DistributionMinimum
        {
            get => GetModelValue(0);
            set => SetModelValue(DistributionMinimum, value, DistributionMinimumChanged);
        }

        public double FilterFrequency
        {
            get => GetModelValue(0d);
            set => SetModelValue(FilterFrequency, value, FilterFrequencyChanged);
        }

        public FilterType FilterType
        {
            get => GetModelValue(default(FilterType));
            set => SetModelValue(FilterType, value, FilterTypeChanged);
        }

        public string FormatString
        {
            // Falls back from the parameter's format string to the conversion's, then to empty. An
            // empty string makes FormatValue use plain culture formatting.
            get => GetModelValue(parameter?.FormatString ?? Conversion?.FormatString ?? string.Empty);
            set
            {
                var oldValue = FormatString;
                if (oldValue == value)
                {
                    return;
                }

                // Stores the value, raises both format events, then reruns UpdateValue so the
                // formatted text reflects the new format.
                SetModelValue(oldValue, value, FormatStringChanged);
                ValueFormatStringChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldValue, value));
                UpdateValue();
            }
        }

        public bool InterpolateBetweenSamples
        {
            get => GetModelValue(false);
            set => SetModelValue(InterpolateBetweenSamples, value, InterpolateBetweenSamplesChanged);
        }

        public bool IsDifference
        {
            get => GetModelValue(false);
            set => SetModelValue(IsDifference, value, IsDifferenceChanged);
        }

        public bool IsHidden
        {
            get => GetModelValue(false);
            set => SetModelValue(IsHidden, value, IsHiddenChanged);
        }

        public bool LimitLeadingEdge
        {
            get => GetModelValue(false);
            set => SetModelValue(LimitLeadingEdge, value, LimitLeadingEdgeChanged);
        }

        public int MaxDisplayCharactersLimit
        {
            get => GetModelValue(DefaultMaxDisplayCharactersLimit);
            set
            {
                // Example: with the limit at 50 and 30 characters, setting the limit to 20 also
                // sets the character count to 20. Raising the limit leaves the count unchanged.
                SetModelValue(MaxDisplayCharactersLimit, value, MaxDisplayCharactersLimitChanged);
                if (NumberOfDisplayCharacters > value)
                {
                    NumberOfDisplayCharacters = value;
                }
            }
        }

        public int NumberOfDisplayCharacters
        {
            get => GetModelValue(DefaultNumberOfDisplayCharacters);
            // Example: with the limit at 50, setting 80 stores 50. The comparison with the old
            // value happens after clamping.
            set => SetModelValue(NumberOfDisplayCharacters, Math.Min(value, MaxDisplayCharactersLimit), NumberOfDisplayCharactersChanged);
        }

        public SampleMode SampleMode
        {
            get => GetModelValue(default(SampleMode));
            set => SetModelValue(SampleMode, value, SampleModeChanged);
        }

        public double SampleValueOffset
        {
            get => GetModelValue(0d);
            set => SetModelValue(SampleValueOffset, value, SampleValueOffsetChanged);
        }

        public bool ShowCornerFrequency
        {
            get => GetModelValue(false);
            set => SetModelValue(ShowCornerFrequency, value, ShowCornerFrequencyChanged);
        }

        public bool ShowCriticalLimits
        {
            get => GetModelValue(false);
            set => SetModelValue(ShowCriticalLimits, value, ShowCriticalLimitsChanged);
        }

        public bool ShowUnits
        {
            // Defaults to true. Setting true on a model with nothing stored writes nothing,
            // because it equals the current default.
            get => GetModelValue(true);
            set
            {
                SetModelValue(ShowUnits, value, ShowUnitsChanged);
                // Raised even when ShowUnits did not change, because FormattedName depends on it.
                OnPropertyChanged(nameof(FormattedName));
            }
        }

        public bool ShowWarningLimits
        {
            get => GetModelValue(false);
            set => SetModelValue(ShowWarningLimits, value, ShowWarningLimitsChanged);
        }

        public TrendType TrendType
        {
            get => GetModelValue(default(TrendType));
            set => SetModelValue(TrendType, value, TrendTypeChanged);
        }

        public string Units
        {
            // Falls back from the parameter's units to the conversion's, then to empty.
            get => GetModelValue(parameter?.Units ?? Conversion?.Units ?? string.Empty);
            set
            {
                SetModelValue(Units, value, UnitsChanged);
                OnPropertyChanged(nameof(FormattedName));
            }
        }

        public double WarningMaximum
        {
            get => GetModelValue(parameter?.Maximum ?? 0d);
            set => SetModelValue(WarningMaximum, value, WarningMaximumChanged);
        }

        public double WarningMinimum
        {
            get => GetModelValue(parameter?.Minimum ?? 0d);
            set => SetModelValue(WarningMinimum, value, WarningMinimumChanged);
        }

        public bool WeightedStatistics
        {
            get => GetModelValue(false);
            set => SetModelValue(WeightedStatistics, value, WeightedStatisticsChanged);
        }

        public ParameterYScaleMode YScaleMode
        {
            get => GetModelValue(default(ParameterYScaleMode));
            set => SetModelValue(YScaleMode, value, YScaleModeChanged);
        }

        #endregion

        #region Range, cursor and state

        /// <summary>
        /// Time of the sample shown at the cursor, set by UpdateValue; it is 0 when no sample was
        /// found.
        /// </summary>
        public long CurrentSampleTime
        {
            get => currentSampleTime;
            set
            {
                if (currentSampleTime == value)
                {
                    return;
                }

                currentSampleTime = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Start, End and SampleCount are plain fields with no notification. They are read when
        /// Refresh, RefreshData and RefreshSampleData build their range.
        /// </summary>
        public long End
        {
            get => end;
            set => end = value;
        }

        public bool IsHighlighted
        {
            get => isHighlighted;
            // SetField raises IsHighlightedChanged and PropertyChanged only when the value
            // differs; the same holds for IsPrimary, IsSelected and ParameterStateDisplayMode.
            set => SetField(ref isHighlighted, value, IsHighlightedChanged);
        }

        public bool IsPrimary
        {
            get => isPrimary;
            set => SetField(ref isPrimary, value, IsPrimaryChanged);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetField(ref isSelected, value, IsSelectedChanged);
        }

        public PropertyLevel MinimumPropertyLevel
        {
            get => minimumPropertyLevel;
            // Stored only, with no notification.
            set => minimumPropertyLevel = value;
        }

        public ParameterStateDisplayMode ParameterStateDisplayMode
        {
            get => parameterStateDisplayMode;
            set => SetField(ref parameterStateDisplayMode, value, ParameterStateDisplayModeChanged);
        }

        /// <summary>
        /// Moving the cursor works out the value under it again.
        /// </summary>
        public long Point
        {
            get => point;
            set
            {
                if (point == value)
                {
                    return;
                }

                point = value;
                // The update is queued on the throttle, so a burst of cursor moves leads to few
                // UpdateValue runs. Setting the same point queues nothing.
                valueUpdateThrottle.Post(UpdateValue);
            }
        }

        public double ReferenceCursorDelta => referenceCursorDelta;

        public IDataRange ReferenceRange
        {
            get => referenceRange;
            set
            {
                // There is no equality check, so every assignment queues a value update, even for
                // the same range.
                referenceRange = value;
                valueUpdateThrottle.Post(UpdateValue);
            }
        }

        public int SampleCount
        {
            get => sampleCount;
            // A value above zero overrides the sample count of the range that Refresh builds.
            set => sampleCount = value;
        }

        public long Start
        {
            get => start;
            set => start = value;
        }

        public ConcurrentDictionary<StatisticLevel, IStatistics> Statistics
        {
            get => statistics;
            // A null value is replaced by an empty dictionary, so Statistics is never null.
            set => statistics = value ?? new ConcurrentDictionary<StatisticLevel, IStatistics>();
        }

        public IDataRange StatisticsRequestLapRange
        {
            get => statisticsRequestLapRange;
            // The lap and session ranges are stored only; no request is made from here.
            set => statisticsRequestLapRange = value;
        }

        public IDataRange StatisticsRequestSessionRange
        {
            get => statisticsRequestSessionRange;
            set => statisticsRequestSessionRange = value;
        }

        /// <summary>
        /// Either null or a double that already includes SampleValueOffset, as set by UpdateValue
        /// or SetValueAndStatus.
        /// </summary>
        public object Value => value;

        public DataStatusType ValueStatus => valueStatus;

        #endregion

        #region Statistics

        public void AddEosStatistic(IEosStatistic eosStatistic)
        {
            // A null statistic is ignored and raises no event.
            if (eosStatistic == null)
            {
                return;
            }

            lock (statisticsLock)
            {
                // One end-of-session value per lap: a newer one replaces the old.
                eosStatistics.RemoveAll(e => Equals(e.Lap, eosStatistic.Lap));
                eosStatistics.Add(eosStatistic);
            }

            // Raised outside the lock so handlers can call back into this controller without
            // deadlocking on statisticsLock.
            EosStatisticRequestComplete?.Invoke(this, eosStatistic);
        }

        public void AddOrUpdateStatisticResult(StatisticLevel statisticLevel, IStatistics result, ILap lap)
        {
            // A null result removes the level's entry. Both events are still raised, with a null
            // result in the completion event.
            if (result == null)
            {
                Statistics.TryRemove(statisticLevel, out _);
            }
            else
            {
                Statistics[statisticLevel] = result;
            }

            StatisticDataRequestComplete?.Invoke(this, new ParameterStatisticDataRequestCompleteEventArgs(result, lap));
            StatisticValuesChanged?.Invoke(this, new StatisticLevelEventArgs(statisticLevel));
        }

        public void AddStatisticLevel(StatisticLevel level)
        {
            lock (statisticsLock)
            {
                // The level set ignores duplicates, so repeated adds have no effect.
                statisticLevels.Add(level);
            }
        }

        public IEnumerable<StatisticLevel> GetCurrentStatisticLevels()
        {
            lock (statisticsLock)
            {
                // Returns a copy taken under the lock, so callers can enumerate it while other
                // threads add or remove levels.
                return statisticLevels.ToList();
            }
        }

        public void RemoveStatisticLevel(StatisticLevel level)
        {
            lock (statisticsLock)
            {
                // StatisticLevel.All clears every level rather than removing an entry named All.
                if (level == StatisticLevel.All)
                {
                    statisticLevels.Clear();
                }
                else
                {
                    statisticLevels.Remove(level);
                }
            }

            // The concurrent dictionary is changed outside statisticsLock, so a reader may briefly
            // see a level removed from the set but not yet from the results.
            if (level == StatisticLevel.All)
            {
                Statistics.Clear();
            }
            else
            {
                Statistics.TryRemove(level, out _);
            }

            StatisticValuesChanged?.Invoke(this, new StatisticLevelEventArgs(level));
        }

        #endregion

        #region Data

        public void ClearParameter()
        {
            // The order matters: detaching first stops parameter events, then both held results
            // are released. The value becomes null with CanNotFillRequest. With the parameter
            // gone, IsAvailable becomes false, so IsAvailableChanged fires if the controller was
            // available.
            DetachParameter();
            ReplaceResult(ref dataResult, null);
            ReplaceResult(ref sampleDataResult, null);
            Statistics.Clear();
            SetValueAndStatus(null, DataStatusType.CanNotFillRequest);

            Cleared?.Invoke(this, EventArgs.Empty);
            RaiseAvailabilityChangeIfAny();
        }

        public string FormatValue(object unformattedValue)
        {
            // Null formats as an empty string rather than throwing.
            if (unformattedValue == null)
            {
                return string.Empty;
            }

            var format = FormatString;
            // Used only when the format string converts and the formatting service accepts it.
            // Otherwise the value falls back to culture formatting, so 3.5 becomes "3,5" under a
            // culture with a comma decimal separator.
            if (!string.IsNullOrEmpty(format) &&
                formatStringConverter.TryConvert(format, out var dataValueConversion) &&
                dataValueFormattingService.TryFormat(Conversion, dataValueConversion, unformattedValue, out var formatted))
            {
                return formatted;
            }

            return unformattedValue is IFormattable formattable
                ? formattable.ToString(null, CultureInfo.CurrentCulture)
                : unformattedValue.ToString();
        }

        public IDataResult GetDataResultLocked()
        {
            lock (resultLock)
            {
                // The caller owns one lock on the result and must Unlock it when done.
                dataResult?.Lock();
                return dataResult;
            }
        }

        public ISampleDataResult GetSample(SampleDirection direction, bool isLive, int sampleCount = 2)
        {
            // Only availability is checked, not the pause count, so this still works while
            // retrieval is paused.
            if (!IsAvailable)
            {
                return null;
            }

            var request = new SampleDataRequest(Guid.NewGuid(), CompositeSessionKey, isLive)
            {
                AxisMappingInstance = AxisMappingInstance,
                DataRange = dataRangeFactory.Create(Point, Math.Max(Point, End)),
                ParameterInstance = this,
                SampleDirection = direction,
                SampleCount = sampleCount
            };

            try
            {
                // Runs synchronously and returns the result to the caller; it is not stored in
                // sampleDataResult.
                return dataRepository.ProcessGetSampleDataRequest(request);
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into null, so callers must handle a null result.
                logger.Error($"Unable to read samples of {Identifier}", ex);
                return null;
            }
        }

        public ISampleDataResult GetSampleDataResultLocked()
        {
            lock (resultLock)
            {
                // Same locking rule as GetDataResultLocked: the caller must Unlock a non-null
                // result.
                sampleDataResult?.Lock();
                return sampleDataResult;
            }
        }

        /// <summary>
        /// Reads the model bag directly, so any key can be read, not only the properties of this
        /// class.
        /// </summary>
        public T GetValue<T>(string propertyName, T defaultValue) => Model.GetValue(propertyName, defaultValue);

        public T GetValue<T>(string propertyName) => Model.GetValue(propertyName, default(T));

        public void OnRefreshCalculatedParameters()
        {
            // Does nothing unless the parameter reports it can recalculate. After recalculating,
            // data is requested again for the current Start and End.
            if (parameter == null || !parameter.CanRecalculate)
            {
                return;
            }

            parameter.Recalculate();
            Refresh();
        }

        public void PauseDataRetrieval()
        {
            // Pauses nest: two pauses need two resumes. The throttle is paused too, so queued
            // cursor updates wait.
            System.Threading.Interlocked.Increment(ref pauseCount);
            valueUpdateThrottle.Pause();
        }

        public Guid Refresh(DataRequestFlags flags = DataRequestFlags.None)
        {
            // A range from Start to End whose own sample interval becomes the desired interval.
            // Returns Guid.Empty when no request is sent.
            var range = dataRangeFactory.Create(Start, End);
            if (SampleCount > 0)
            {
                range.SampleCount = SampleCount;
            }

            return RequestData(range, range.SampleInterval, flags);
        }

        public Guid RefreshData(double frequency)
        {
            var range = dataRangeFactory.Create(Start, End);
            // A frequency of zero or below sends a plain request, and unlike Refresh it ignores
            // SampleCount.
            if (frequency <= 0)
            {
                return RequestData(range, range.SampleInterval, DataRequestFlags.None);
            }

            // Timestamps are in nanoseconds, so a frequency in Hz gives an interval of 1e9 / f.
            range.Frequency = frequency;
            var interval = 1e9 / frequency;
            // Example: 100 Hz gives an interval of 1e7 ns. A 1 s range (1e9 ns) asks for 100
            // samples, and a 1 ms range gives 0.1, which is clamped up to 2.
            range.SampleCount = (int)Math.Max(2, Math.Min(int.MaxValue, range.Length / interval));
            return RequestData(range, interval, DataRequestFlags.None);
        }

        public Guid RefreshSampleData()
        {
            // Returns Guid.Empty while disposed, paused or unavailable.
            if (!CanRequestData())
            {
                return Guid.Empty;
            }

            var requestId = Guid.NewGuid();
            var request = new SampleDataRequest(requestId, CompositeSessionKey)
            {
                AxisMappingInstance = AxisMappingInstance,
                DataRange = dataRangeFactory.Create(Start, End),
                ParameterInstance = this,
                SampleDirection = SampleDirection.Next,
                SampleCount = null
            };

            parameterDataRepository.LoadSampleData(request);
            return requestId;
        }

        public void ResumeDataRetrieval()
        {
            // An unbalanced resume would drive the count below zero, so it is reset to 0 and later
            // pauses still take effect.
            if (System.Threading.Interlocked.Decrement(ref pauseCount) < 0)
            {
                System.Threading.Interlocked.Exchange(ref pauseCount, 0);
            }

            valueUpdateThrottle.Resume();
        }

        public void SetColorMode(ColorMode colorMode, AtlasColor color = default)
        {
            // A custom colour is taken as given; the default mode goes back to the colour the
            // controller was created with.
            Color = colorMode == ColorMode.Custom && color != default(AtlasColor) ? color : defaultColor;
        }

        public void SetDataResult(IDataResult result)
        {
            // Passing the result already held leaves the locks alone, but the event and
            // UpdateValue still run.
            ReplaceResult(ref dataResult, result);
            DataResultChanged?.Invoke(this, EventArgs.Empty);
            UpdateValue();
        }

        public void SetDistribution(int minimum, int maximum)
        {
            var oldValue = (DistributionMinimum, DistributionMaximum);
            // Each setter raises its own event first; DistributionChanged then carries both bounds
            // as boxed (minimum, maximum) tuples.
            DistributionMinimum = minimum;
            DistributionMaximum = maximum;
            if (oldValue != (minimum, maximum))
            {
                DistributionChanged?.Invoke(this, new ValueChangedEventArgs<object>(oldValue, (minimum, maximum)));
            }
        }

        public void SetSampleDataResult(ISampleDataResult result)
        {
            // The sample result takes priority over the data result in UpdateValue while it has
            // any samples.
            ReplaceResult(ref sampleDataResult, result);
            SampleDataResultChanged?.Invoke(this, EventArgs.Empty);
            UpdateValue();
        }

        public void SetValue(string propertyName, object parameterValue)
        {
            // The model raises PropertyChanged, which is forwarded as ModelPropertyChanged.
            Model.SetValue(propertyName, parameterValue);
        }

        public void SynchroniseParameter(IParameter newParameter, AtlasColor defaultColor)
        {
            // A default colour value leaves the current default unchanged.
            if (defaultColor != default(AtlasColor))
            {
                this.defaultColor = defaultColor;
            }

            // For the same parameter instance only availability is rechecked; held data and
            // subscriptions stay as they are.
            if (ReferenceEquals(parameter, newParameter))
            {
                RaiseAvailabilityChangeIfAny();
                return;
            }

            DetachParameter();
            // Held results belong to the old parameter, so they are released before the new
            // parameter is attached. The value is not recomputed here.
            ReplaceResult(ref dataResult, null);
            ReplaceResult(ref sampleDataResult, null);
            AttachParameter(newParameter);

            if (newParameter != null)
            {
                // A null parameter leaves the previous session key in place.
                CompositeSessionKey = newParameter.CompositeSessionKey;
            }

            UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(Parameter));
            OnPropertyChanged(nameof(Units));
            OnPropertyChanged(nameof(FormattedName));
            RaiseAvailabilityChangeIfAny();
        }

        /// <summary>
        /// Works out the value at the cursor from the latest raw samples, or else from the latest
        /// data result: the last sample at or before the cursor.
        /// </summary>
        public void UpdateValue()
        {
            // These defaults are what the controller shows when nothing is found: a null value,
            // CanNotFillRequest and time 0.
            object newValue = null;
            var newStatus = DataStatusType.CanNotFillRequest;
            long sampleTime = 0;
            double referenceValue = double.NaN;

            // Held for the whole read so neither result can be swapped and unlocked while its
            // arrays are in use.
            lock (resultLock)
            {
                // Raw samples are exact at the cursor; the reduced data result is the fallback.
                var values = sampleDataResult?.Result is { SampleCount: > 0 } sampleValues ? sampleValues : dataResult?.Result;

                if (values != null && TryGetValueAt(values, point, out var sample, out var status, out var time))
                {
                    // Example: a sample of 12.0 with an offset of 0.5 gives a value of 12.5.
                    newValue = sample + SampleValueOffset;
                    newStatus = status;
                    sampleTime = time;

                    // The reference value is the sample at or before the reference range's start,
                    // taken from the same result as the cursor value.
                    if (referenceRange != null && TryGetValueAt(values, referenceRange.Start, out var referenceSample, out _, out _))
                    {
                        referenceValue = referenceSample;
                    }
                }
            }

            // The offset is removed again, so the delta compares raw samples. Example: a value of
            // 12.5, offset 0.5 and reference 10 give 2.0.
            referenceCursorDelta = newValue is double current && !double.IsNaN(referenceValue)
                ? current - SampleValueOffset - referenceValue
                : double.NaN;
            // Events are raised after the lock is released, so handlers do not run while
            // resultLock is held.
            CurrentSampleTime = sampleTime;
            SetValueAndStatus(newValue, newStatus);
        }

        #endregion

        public void Dispose()
        {
            // Safe to call twice; later calls return at once.
            if (isDisposed)
            {
                return;
            }

            // Setting the flag first makes IsAvailable and CanRequestData false from here on.
            // Disposing the throttle stops queued UpdateValue calls. IsAvailableChanged is not
            // raised.
            isDisposed = true;
            DetachParameter();
            valueUpdateThrottle.Dispose();
            ReplaceResult(ref dataResult, null);
            ReplaceResult(ref sampleDataResult, null);
            if (model != null)
            {
                model.PropertyChanged -= HandleModelPropertyChanged;
            }

            Disposed?.Invoke(this, EventArgs.Empty);
        }

        #region Private methods

        private static bool TryGetValueAt(ParameterValues values, long timestamp, out double sample, out DataStatusType status, out long sampleTime)
        {
            sample = double.NaN;
            status = DataStatusType.CanNotFillRequest;
            sampleTime = 0;

            var timestamps = values.Timestamp;
            var data = values.Data ?? values.DataFirst ?? values.DataMax;
            // Count is the smallest of the declared sample count (or the timestamp length when
            // that is zero) and the lengths of the timestamp and data arrays. Data is the first
            // non-null of Data, DataFirst and DataMax.
            var count = Math.Min(values.SampleCount > 0 ? values.SampleCount : timestamps?.Length ?? 0, Math.Min(timestamps?.Length ?? 0, data?.Length ?? 0));
            if (count <= 0)
            {
                return false;
            }

            // Binary search for the last sample at or before the timestamp; before the first
            // sample the first one is shown.
            var index = Array.BinarySearch(timestamps, 0, count, timestamp);
            if (index < 0)
            {
                index = Math.Max(0, ~index - 1);
            }

            sample = data[index];
            sampleTime = timestamps[index];
            // A missing status array, or one that is too short, counts as Good.
            status = values.DataStatus != null && index < values.DataStatus.Length ? values.DataStatus[index] : DataStatusType.Good;
            return true;
        }

        private void AttachParameter(IParameter newParameter)
        {
            // The previous parameter is not detached here, so callers detach first, as
            // SynchroniseParameter does.
            parameter = newParameter;
            if (parameter == null)
            {
                return;
            }

            parameter.IsAvailableChanged += HandleParameterIsAvailableChanged;
            parameter.UnderlyingDataSourceChanged += HandleParameterUnderlyingDataSourceChanged;
        }

        /// <summary>
        /// All three conditions must hold: not disposed, not paused and available.
        /// </summary>
        private bool CanRequestData() => !isDisposed && pauseCount <= 0 && IsAvailable;

        private void DetachParameter()
        {
            if (parameter == null)
            {
                return;
            }

            // Unsubscribing before clearing the field stops events from the old parameter from
            // reaching this controller.
            parameter.IsAvailableChanged -= HandleParameterIsAvailableChanged;
            parameter.UnderlyingDataSourceChanged -= HandleParameterUnderlyingDataSourceChanged;
            parameter = null;
        }

        /// <summary>
        /// The key is the calling property's name, so renaming a property changes the key and stops
        /// older saved models from being read for it.
        /// </summary>
        private T GetModelValue<T>(T defaultValue, [CallerMemberName] string propertyName = null) =>
            Model.GetValue(propertyName, defaultValue);

        private void HandleModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwarded with this controller as sender and the model's event args unchanged.
            ModelPropertyChanged?.Invoke(this, e);
        }

        private void HandleParameterIsAvailableChanged(object sender, IsAvailableChangedEventArgs e)
        {
            // The parameter's own flag is not used directly; IsAvailable is recomputed, which also
            // accounts for disposal.
            RaiseAvailabilityChangeIfAny();
        }

        private void HandleParameterUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            // Data from the old source is dropped. No new request is made here; the event lets
            // listeners ask for it.
            ReplaceResult(ref dataResult, null);
            ReplaceResult(ref sampleDataResult, null);
            UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RaiseAvailabilityChangeIfAny()
        {
            // IsAvailable includes disposal and the parameter being null, so detaching or clearing
            // also counts as a change.
            var available = IsAvailable;
            if (available == wasAvailable)
            {
                return;
            }

            wasAvailable = available;
            IsAvailableChanged?.Invoke(this, new IsAvailableChangedEventArgs(available));
            OnPropertyChanged(nameof(IsAvailable));
        }

        private void ReplaceResult<TResult>(ref TResult kept, TResult result)
            where TResult : class, IDataResultBase
        {
            // Taking a lock on the new result happens under resultLock, but the old one is
            // released outside it, so Unlock never runs while resultLock is held.
            TResult old;
            lock (resultLock)
            {
                old = kept;
                if (ReferenceEquals(old, result))
                {
                    return;
                }

                // The controller holds one lock on the result it keeps, so its buffer is not
                // handed back to the pool while shown.
                result?.Lock();
                kept = result;
            }

            old?.Unlock();
        }

        private Guid RequestData(IDataRange range, double desiredInterval, DataRequestFlags flags)
        {
            // Returns Guid.Empty when no request is sent; otherwise it returns the new request's
            // id.
            if (!CanRequestData())
            {
                return Guid.Empty;
            }

            // The stored InterpolateBetweenSamples setting is added on top of the flags the caller
            // passed.
            if (InterpolateBetweenSamples)
            {
                flags |= DataRequestFlags.InterpolateBetweenSamples;
            }

            var requestId = Guid.NewGuid();
            var request = new DataRequest(requestId, CompositeSessionKey)
            {
                AxisMappingInstance = AxisMappingInstance,
                DataRange = range,
                DesiredInterval = desiredInterval,
                Flags = flags,
                ParameterInstance = this,
                SampleMode = SampleMode
            };

            // Returns without waiting; the result comes back through SetDataResult.
            parameterDataRepository.LoadData(request);
            return requestId;
        }

        private void SetField<T>(ref T field, T newValue, EventHandler<ValueChangedEventArgs<T>> handler, [CallerMemberName] string propertyName = null)
        {
            // The default equality comparer is used, so the event and PropertyChanged are skipped
            // when the value does not change.
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return;
            }

            var oldValue = field;
            field = newValue;
            handler?.Invoke(this, new ValueChangedEventArgs<T>(oldValue, newValue));
            OnPropertyChanged(propertyName);
        }

        private void SetModelValue<T>(T oldValue, T newValue, EventHandler<ValueChangedEventArgs<T>> handler, [CallerMemberName] string propertyName = null)
        {
            // The old value comes from the getter, which includes its default. Setting a value
            // equal to the default with nothing stored writes nothing to the model.
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return;
            }

            // Writing the model raises its PropertyChanged, which is forwarded as
            // ModelPropertyChanged before this property's own events.
            Model.SetValue(propertyName, newValue);
            handler?.Invoke(this, new ValueChangedEventArgs<T>(oldValue, newValue));
            OnPropertyChanged(propertyName);
        }

        private void SetValueAndStatus(object newValue, DataStatusType newStatus)
        {
            var oldValue = value;
            var oldStatus = valueStatus;
            value = newValue;
            valueStatus = newStatus;
            // The formatted text is recomputed on every call, even when the value is unchanged, so
            // a new format string takes effect.
            formattedValue = FormatValue(newValue);

            // Boxed values are compared with Equals, so the same double in a new box does not
            // count as a change.
            if (!Equals(oldValue, newValue))
            {
                ValueChanged?.Invoke(this, new ValueChangedEventArgs<object>(oldValue, newValue));
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(FormattedValue));
            }

            // Status is reported on its own, so a status change with the same value still raises
            // ValueStatusChanged.
            if (oldStatus != newStatus)
            {
                ValueStatusChanged?.Invoke(this, new ValueChangedEventArgs<DataStatusType>(oldStatus, newStatus));
                OnPropertyChanged(nameof(ValueStatus));
            }
        }

        #endregion
    }
}
