/*
 * Drives one parameter: it holds the underlying IParameter, settable Start, End, Point and
 * SampleCount, the latest data and sample results, and statistics per StatisticLevel. Many
 * settings inherited from IParameterControllerProperties have a matching ...Changed event whose
 * ValueChangedEventArgs carries the setting's own type. Refresh, RefreshData and RefreshSampleData
 * return a Guid, while SetDataResult and SetSampleDataResult take results and sit beside
 * DataResultChanged and SampleDataResultChanged. Generic GetValue and SetValue give access by
 * property name as well as through the typed members.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterController : IParameterControllerProperties, INotifyOfDisposal, INotifyPropertyChanged
    {
        event EventHandler<ValueChangedEventArgs<string>> AdditionalMarkersChanged;

        event EventHandler Cleared;

        event EventHandler<ValueChangedEventArgs<bool>> ClipTraceChanged;

        event EventHandler<ValueChangedEventArgs<AtlasColor>> ColorChanged;

        event EventHandler<ValueChangedEventArgs<double>> CriticalMaximumChanged;

        event EventHandler<ValueChangedEventArgs<double>> CriticalMinimumChanged;

        event EventHandler DataResultChanged;

        event EventHandler<ValueChangedEventArgs<double>> DisplayMaximumChanged;

        event EventHandler<ValueChangedEventArgs<double>> DisplayMinimumChanged;

        event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;

        /// <summary>
        /// Typed as object, unlike the int events for DistributionMinimum and DistributionMaximum;
        /// SetDistribution takes both bounds in one call.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<object>> DistributionChanged;

        event EventHandler<ValueChangedEventArgs<int>> DistributionMaximumChanged;

        event EventHandler<ValueChangedEventArgs<int>> DistributionMinimumChanged;

        event EventHandler<ValueChangedEventArgs<double>> FilterFrequencyChanged;

        event EventHandler<ValueChangedEventArgs<FilterType>> FilterTypeChanged;

        event EventHandler<ValueChangedEventArgs<string>> FormatStringChanged;

        event EventHandler<ValueChangedEventArgs<bool>> InterpolateBetweenSamplesChanged;

        event EventHandler<ValueChangedEventArgs<bool>> WeightedStatisticsChanged;

        /// <summary>
        /// Uses IsAvailableChangedEventArgs, the same type as IParameter.IsAvailableChanged, rather
        /// than a ValueChangedEventArgs&lt;bool&gt;.
        /// </summary>
        event EventHandler<IsAvailableChangedEventArgs> IsAvailableChanged;

        event EventHandler<ValueChangedEventArgs<bool>> IsHiddenChanged;

        event EventHandler<ValueChangedEventArgs<bool>> IsHighlightedChanged;

        event EventHandler<ValueChangedEventArgs<bool>> IsPrimaryChanged;

        event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;

        event EventHandler<ValueChangedEventArgs<bool>> LimitLeadingEdgeChanged;

        event EventHandler<ValueChangedEventArgs<int>> MaxDisplayCharactersLimitChanged;

        /// <summary>
        /// A plain EventHandler of PropertyChangedEventArgs, kept apart from the PropertyChanged
        /// event inherited through INotifyPropertyChanged.
        /// </summary>
        event EventHandler<PropertyChangedEventArgs> ModelPropertyChanged;

        event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        event EventHandler<ValueChangedEventArgs<int>> NumberOfDisplayCharactersChanged;

        event EventHandler<ValueChangedEventArgs<ParameterStateDisplayMode>> ParameterStateDisplayModeChanged;

        event EventHandler SampleDataResultChanged;

        event EventHandler<ValueChangedEventArgs<SampleMode>> SampleModeChanged;

        event EventHandler<ValueChangedEventArgs<double>> SampleValueOffsetChanged;

        event EventHandler<ValueChangedEventArgs<bool>> ShowCornerFrequencyChanged;

        event EventHandler<ValueChangedEventArgs<bool>> ShowCriticalLimitsChanged;

        event EventHandler<ValueChangedEventArgs<bool>> ShowUnitsChanged;

        event EventHandler<ValueChangedEventArgs<bool>> ShowWarningLimitsChanged;

        event EventHandler<ParameterStatisticDataRequestCompleteEventArgs> StatisticDataRequestComplete;

        /// <summary>
        /// Passes the IEosStatistic itself as the event argument instead of an EventArgs subclass;
        /// AddEosStatistic takes the same type.
        /// </summary>
        event EventHandler<IEosStatistic> EosStatisticRequestComplete;

        event EventHandler<StatisticLevelEventArgs> StatisticValuesChanged;

        event EventHandler<ValueChangedEventArgs<TrendType>> TrendTypeChanged;

        event EventHandler UnderlyingDataSourceChanged;

        event EventHandler<ValueChangedEventArgs<string>> UnitsChanged;

        event EventHandler<ValueChangedEventArgs<object>> ValueChanged;

        event EventHandler<ValueChangedEventArgs<string>> ValueFormatStringChanged;

        event EventHandler<ValueChangedEventArgs<DataStatusType>> ValueStatusChanged;

        event EventHandler<ValueChangedEventArgs<double>> WarningMaximumChanged;

        event EventHandler<ValueChangedEventArgs<double>> WarningMinimumChanged;

        event EventHandler<ValueChangedEventArgs<ParameterYScaleMode>> YScaleModeChanged;

        event EventHandler<ValueChangedEventArgs<bool>> IsDifferenceChanged;

        /// <summary>
        /// Uses the IXAxisMappingInstance type that IPanner's movement calls take.
        /// </summary>
        IXAxisMappingInstance AxisMappingInstance { get; set; }

        CompositeSessionKey CompositeSessionKey { get; set; }

        IConversion Conversion { get; }

        long CurrentSampleTime { get; set; }

        string DataAccessIdentifier { get; }

        /// <summary>
        /// Start, End and Point are settable longs, like the same members of
        /// IParameterSetController.
        /// </summary>
        long End { get; set; }

        string FilteredIdentifier { get; }

        string FormattedName { get; }

        string FormattedValue { get; }

        Guid InstanceIdentifier { get; }

        long Interval { get; }

        bool IsAvailable { get; }

        bool IsHighlighted { get; set; }

        bool IsPrimary { get; set; }

        bool IsSelected { get; set; }

        bool IsSynchronisedFromWorkbook { get; }

        bool IsUnderlyingParameterAvailable { get; }

        PropertyLevel MinimumPropertyLevel { get; set; }

        ParameterModel Model { get; set; }

        /// <summary>
        /// Read-only; SynchroniseParameter takes a new IParameter along with a default color.
        /// </summary>
        IParameter Parameter { get; }

        ParameterStateDisplayMode ParameterStateDisplayMode { get; set; }

        ParameterStateFlags ParameterStateFlags { get; set; }

        Guid ParentInstanceIdentifier { get; set; }

        long Point { get; set; }

        double ReferenceCursorDelta { get; }

        IDataRange ReferenceRange { get; set; }

        int SampleCount { get; set; }

        long Start { get; set; }

        /// <summary>
        /// A ConcurrentDictionary, so levels can be read and written from several threads; the
        /// setter also lets the whole dictionary be swapped.
        /// </summary>
        ConcurrentDictionary<StatisticLevel, IStatistics> Statistics { get; set; }

        IDataRange StatisticsRequestLapRange { get; set; }

        IDataRange StatisticsRequestSessionRange { get; set; }

        object Value { get; }

        DataStatusType ValueStatus { get; }

        /// <summary>
        /// AddStatisticLevel and RemoveStatisticLevel change the levels, and
        /// GetCurrentStatisticLevels lists them as an IEnumerable.
        /// </summary>
        void AddStatisticLevel(StatisticLevel level);

        void AddOrUpdateStatisticResult(StatisticLevel statisticLevel, IStatistics result, ILap lap);

        void AddEosStatistic(IEosStatistic eosStatistic);

        void ClearParameter();

        string FormatValue(object unformattedValue);

        IEnumerable<StatisticLevel> GetCurrentStatisticLevels();

        IDataResult GetDataResultLocked();

        /// <summary>
        /// sampleCount is 2 when omitted; direction and isLive must always be given.
        /// </summary>
        ISampleDataResult GetSample(SampleDirection direction, bool isLive, int sampleCount = 2);

        ISampleDataResult GetSampleDataResultLocked();

        /// <summary>
        /// SetValue stores an object, while both GetValue overloads read it back as T.
        /// </summary>
        T GetValue<T>(string propertyName, T defaultValue);

        T GetValue<T>(string propertyName);

        void OnRefreshCalculatedParameters();

        /// <summary>
        /// PauseDataRetrieval and ResumeDataRetrieval take no arguments, so the paused state has to
        /// be held by the controller between the two calls.
        /// </summary>
        void PauseDataRetrieval();

        /// <summary>
        /// flags is DataRequestFlags.None when omitted.
        /// </summary>
        Guid Refresh(DataRequestFlags flags = DataRequestFlags.None);

        Guid RefreshData(double frequency);

        Guid RefreshSampleData();

        void RemoveStatisticLevel(StatisticLevel level);

        void ResumeDataRetrieval();

        /// <summary>
        /// color is default(AtlasColor) when omitted, so a caller may pass a mode alone.
        /// </summary>
        void SetColorMode(ColorMode colorMode, AtlasColor color = default);

        void SetDataResult(IDataResult result);

        void SetDistribution(int minimum, int maximum);

        void SetSampleDataResult(ISampleDataResult result);

        void SetValue(string propertyName, object parameterValue);

        void SynchroniseParameter(IParameter newParameter, AtlasColor defaultColor);

        void UpdateValue();
    }
}
