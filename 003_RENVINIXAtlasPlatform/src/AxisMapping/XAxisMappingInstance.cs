/*
 * Converts between session timestamps and x-axis values for one x-axis mapping and one composite
 * session container. When the mapping adapter has parameter inputs and a container controller is
 * supplied, the constructor asks the factory for a mapping-tables object, and most members
 * delegate to it. With no parameter inputs, time is the axis, so values pass straight through.
 * With inputs but no tables or no primary session, members fall back to zero, empty arrays or
 * linear timestamps from the timestamp service. The tables are fixed at construction, while
 * DisplayUnits caches its lookup between calls.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.AxisMapping;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using SELNEVO.Core;
using System;
using System.Linq;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    /// <summary>
    /// The core axis mapping class
    /// This is per-chart-main.
    /// </summary>
    internal class XAxisMappingInstance : IXAxisMappingInstance
    {
        /// <summary>
        /// Set only in the constructor, and only when inputs and a container controller were
        /// present then; otherwise it stays null for this instance's whole lifetime.
        /// </summary>
        private readonly IMappingTables mappingTables;
        private readonly ITimestampService timestampService;
        private readonly ICompositeSessionContainerController compositeSessionContainerController;
        private readonly IXAxisMappingAdapter xAxisMapping;
        /// <summary>
        /// Cached units for the parameter last seen as the first input; recomputed only when that
        /// input object changes.
        /// </summary>
        private string displayUnits;
        private IXAxisMappingParameterInput mappedParameter;

        /// <summary>
        /// Subscriptions are forwarded to the mapping tables, and this class keeps no handlers of
        /// its own, so without tables a handler added here is dropped and never raised.
        /// </summary>
        public event EventHandler MappingSetupComplete
        {
            add
            {
                if (mappingTables != null)
                {
                    mappingTables.MappingSetupComplete += value;
                }
            }
            remove
            {
                if (mappingTables != null)
                {
                    mappingTables.MappingSetupComplete -= value;
                }
            }
        }

        public XAxisMappingInstance(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController, ITimestampService timestampService, IMappingTablesFactory mappingTablesFactory)
        {
            this.xAxisMapping = xAxisMapping;
            this.compositeSessionContainerController = compositeSessionContainerController;
            this.timestampService = timestampService;

            // HasParameterInputs is read live, but it only matters here: inputs added after
            // construction create no tables, so UseMappingTables stays false for this instance.
            if (HasParameterInputs && compositeSessionContainerController != null)
            {
                this.mappingTables = mappingTablesFactory.Create(this.xAxisMapping, this.compositeSessionContainerController);
            }
        }

        // ------------------------------
        // IXAxisMapping 
        // ------------------------------

        public string DisplayUnits
        {
            get
            {
                if (!HasParameterInputs) { return String.Empty; }

                var newMappedParameter = xAxisMapping.ParameterInputs.FirstOrDefault();
                // The comparison is by reference, so a new input object triggers a fresh lookup
                // even if it carries the same identifier, while changes made to the same object
                // keep the cached units.
                if (!ReferenceEquals(newMappedParameter, mappedParameter))
                {
                    mappedParameter = newMappedParameter;
                    // Units come from the first container parameter whose identifier matches the
                    // input; a missing controller or no match yields null, unlike the no-input
                    // case above.
                    displayUnits = compositeSessionContainerController?.Parameters.FirstOrDefault(p => p.Identifier == mappedParameter?.ParameterIdentifier)?.Units;
                }
                return displayUnits;
            }
        }
        public bool HasParameterInputs => xAxisMapping.ParameterInputs.Any();
        public string MappingName => xAxisMapping.Name;

        public IGenericDataRange CalculateGenericRange(long rangeStart, long rangeEnd)
        {
            // With no inputs the axis is time itself, so the requested range is returned
            // unchanged, e.g. 100..200 stays 100..200.
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return new GenericDataRange(rangeStart, rangeEnd);
            }

            // With inputs but no primary session there is nothing to map, so an empty 0..0 range
            // is returned.
            if (compositeSessionContainerController.PrimaryCompositeSession == null)
            {
                IGenericDataRange rangeEmpty = new GenericDataRange(0, 0);
                return rangeEmpty;
            }

            return this.mappingTables.CalculateGenericRange(rangeStart, rangeEnd);
        }

        public long CalculateTimeFromAbsoluteValue(ICompositeSessionController session, double axisAbsoluteValue)
        {
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                // Without inputs the absolute axis value already is a timestamp; the cast
                // truncates toward zero, e.g. 1234.9 becomes 1234.
                return (long)axisAbsoluteValue;
            }

            // Inputs exist but tables are unavailable, so zero is returned in place of a mapped
            // time.
            if (!UseMappingTables)
            {
                return 0;
            }

            return this.mappingTables.GetTimeFromAbsoluteValue(session, axisAbsoluteValue);
        }

        public long CalculateTimeFromValue(long lastStartTime, PanningDirection panningDirection, double actualValue)
        {
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return (long)actualValue;
            }

            // This overload maps against the primary session inside the tables, so it checks for
            // that session before delegating.
            if (compositeSessionContainerController.PrimaryCompositeSession == null)
            {
                return 0;
            }

            return this.mappingTables.CalculateTimeFromValue(lastStartTime, panningDirection, actualValue);
        }

        /// <summary>
        /// The session comes from the caller, so after the no-input pass-through this overload
        /// delegates straight to the tables.
        /// </summary>
        public long CalculateTimeFromValue(ICompositeSessionController compositeSessionController, long lastStartTime, PanningDirection panningDirection, double actualValue)
        {
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return (long)actualValue;
            }
            return this.mappingTables.CalculateTimeFromValue(compositeSessionController, lastStartTime, panningDirection, actualValue);
        }

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp)
        {
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                // Inverse of the no-input branch of CalculateTimeFromAbsoluteValue: the timestamp
                // itself is the axis value.
                return timestamp;
            }

            if (!UseMappingTables)
            {
                return 0;
            }

            return this.mappingTables.GetAbsoluteAxisValueIntoSessionAtTimestamp(timestamp);
        }

        /// <summary>
        /// Same as the overload above, but the tables map within the given session instead of their
        /// default one.
        /// </summary>
        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSessionController, long timestamp)
        {
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return timestamp;
            }

            if (!UseMappingTables)
            {
                return 0;
            }

            return this.mappingTables.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, timestamp);
        }

        public IGenericAxisAdapter GetAxis()
        {
            // Each call builds a new GenericAxisAdapter over the mapping's own axis, with this
            // instance passed along.
            return new GenericAxisAdapter(xAxisMapping.GetAxis(), this);
        }

        /// <summary>
        /// There is no no-input pass-through here: without usable tables no lap ranges are reported
        /// at all.
        /// </summary>
        public IGenericDataRange[] GetGenericRangesForLapsInRange(long rangeStart, long rangeEnd)
        {
            if (!UseMappingTables)
            {
                return new IGenericDataRange[0];
            }

            return this.mappingTables.GetGenericRangesForLapsInRange(rangeStart, rangeEnd);
        }

        public double GetLapLength(ICompositeSessionController compositeSessionController, ILap lap)
        {
            // Checks only its own arguments and the tables, not the primary session; lap must not
            // be null, since its StartTime is read.
            if (compositeSessionController == null || this.mappingTables == null)
            {
                return 0;
            }

            return this.mappingTables.GetLapLength(compositeSessionController, lap.StartTime);
        }

        public double GetLapLength(ILap lap)
        {
            // Resolves the primary session, then reuses the session overload, which repeats the
            // table check.
            if (compositeSessionContainerController.PrimaryCompositeSession == null || this.mappingTables == null)
            {
                return 0;
            }

            return GetLapLength(compositeSessionContainerController.PrimaryCompositeSession, lap);
        }

        public long GetLapStartValue(long timestamp)
        {
            if (compositeSessionContainerController.PrimaryCompositeSession == null || this.mappingTables == null)
            {
                return 0;
            }

            return this.mappingTables.GetLapStartValue(timestamp);
        }

        /// <summary>
        /// Also tolerates a null container controller, which the other primary-session checks here
        /// dereference directly.
        /// </summary>
        public double GetLapXAxisStartValue(int lapIndex)
        {
            if (compositeSessionContainerController == null)
            {
                return 0;
            }

            ICompositeSessionController currentCompositeSession = compositeSessionContainerController.PrimaryCompositeSession;
            if (currentCompositeSession == null || this.mappingTables == null)
            {
                return 0;
            }

            return this.mappingTables.GetLapXAxisStart(currentCompositeSession, lapIndex);
        }

        /// <summary>
        /// Gets mapped timestamps from the mapping table slice
        /// BUT returns ACTUAL timestamps if don't have a composite session or if we arent using mapping tables
        /// </summary>
        public void GetMappedTimestampsAndValuesInRange(long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
            // The mapped path needs usable tables and a primary session; otherwise the timestamp
            // service fills mappedTimestamps evenly from rangeStart to rangeEnd over
            // numberOfSamples.
            if (UseMappingTables && compositeSessionContainerController.PrimaryCompositeSession != null)
            {
                this.mappingTables.GetMappedTimestampsAndValuesInRange(rangeStart, rangeEnd, numberOfSamples, axisInterval, calculateLeftToRight, mappedTimestamps);
                return;
            }

            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
        }

        /// <summary>
        /// Gets mapped timestamps from the mapping table slice
        /// BUT returns ACTUAL timestamps if don't have a composite session or if we arent using mapping tables
        /// </summary>
        public void GetMappedTimestampsAndValuesInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
            // The primary-session check still applies even though a session is passed in; the
            // tables then work on the passed session.
            if (UseMappingTables && compositeSessionContainerController.PrimaryCompositeSession != null)
            {
                this.mappingTables.GetMappedTimestampsAndValuesInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, axisInterval, calculateLeftToRight, mappedTimestamps);
                return;
            }

            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
        }

        public void GetMappedTimestampsInRange(long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
            if (UseMappingTables && compositeSessionContainerController.PrimaryCompositeSession != null)
            {
                this.mappingTables.GetMappedTimestampsInRange(rangeStart, rangeEnd, numberOfSamples, axisInterval, calculateLeftToRight, mappedTimestamps);

                return;
            }

            // Double.Epsilon is the smallest positive double, so any positive axisInterval selects
            // the timestamp service overload taking start and interval, while zero or negative
            // intervals use the start-to-end form.
            if (axisInterval > Double.Epsilon)
            {
                this.timestampService.GenerateLinearTimestamps(rangeStart, axisInterval, numberOfSamples, mappedTimestamps);
            }
            else
            {
                this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
            }
        }

        /// <summary>
        /// Unlike the overload above, the fallback ignores axisInterval and always uses the
        /// start-to-end form.
        /// </summary>
        public void GetMappedTimestampsInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
            if (UseMappingTables && compositeSessionContainerController.PrimaryCompositeSession != null)
            {
                this.mappingTables.GetMappedTimestampsInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, axisInterval, calculateLeftToRight, mappedTimestamps);
                return;
            }

            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
        }

        public double GetPanningRatio(ICompositeSessionController compositeSession, long timeIncrement, double panningRate)
        {
            // Without inputs the raw time increment serves as the ratio; with inputs the caller's
            // panningRate is returned as is. The session argument is not read.
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return timeIncrement;
            }

            return panningRate;
        }

        public double GetSessionStartingAbsoluteValue(ICompositeSessionController session)
        {
            // No no-input pass-through here: without usable tables the session starts at axis
            // value zero.
            if (!UseMappingTables)
            {
                return 0;
            }

            return this.mappingTables.GetSessionStartingAbsoluteValue(session);
        }

        public double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime)
        {
            // Without inputs the elapsed time is the axis movement, e.g. elapsedTime 500 returns
            // 500 whatever startTimestamp is.
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return elapsedTime;
            }

            if (!UseMappingTables)
            {
                return 0;
            }

            return this.mappingTables.GetValueFromRelativeMovement(compositeSession, startTimestamp, elapsedTime);
        }

        public double GetValueIntoLapOf(ICompositeSessionController compositeSession, long timestamp)
        {
            // Without inputs the whole timestamp is returned, not an offset from the lap start.
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return timestamp;
            }

            if (!UseMappingTables)
            {
                return 0;
            }

            return this.mappingTables.GetValueIntoLapOf(compositeSession, timestamp);
        }

        public double GetValueIntoLapOf(long timestamp)
        {
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return timestamp;
            }

            if (!UseMappingTables)
            {
                return 0;
            }

            return this.mappingTables.GetValueIntoLapOf(timestamp);
        }

        public bool HasData(ICompositeSessionController compositeSessionController)
        {
            // False with no inputs, and false whenever tables are unavailable; otherwise the
            // tables decide for the given session.
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return false;
            }

            return UseMappingTables && this.mappingTables.HasData(compositeSessionController);
        }

        public long TimeFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange)
        {
            // Without tables, time is spread linearly across the range by fractionOfRange, and the
            // result is truncated to long.
            if (!UseMappingTables)
            {
                return (long)ExtendedMath.Lerp(rangeStart, rangeEnd, fractionOfRange);
            }

            return this.mappingTables.TimeFromFractionOfRange(rangeStart, rangeEnd, fractionOfRange);
        }

        public double ValueFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange)
        {
            // Same linear fallback as TimeFromFractionOfRange, but the double result is kept.
            if (!UseMappingTables)
            {
                return ExtendedMath.Lerp(rangeStart, rangeEnd, fractionOfRange);
            }

            return this.mappingTables.ValueFromFractionOfRange(rangeStart, rangeEnd, fractionOfRange);
        }

        // ------------------------------
        // internal
        // ------------------------------

        internal IMappingTable[] GetAllLapBasedMappingTables(ICompositeSessionController compositeSession)
        {
            // No tables gives an empty array, but tables that are not lap-based give null, so
            // callers must handle both results.
            if (!UseMappingTables)
            {
                return Array.Empty<IMappingTable>();
            }

            if (mappingTables is LapBasedMappingTables lapsMappingTables)
            {
                return lapsMappingTables.GetAllMappingTables(compositeSession);
            }

            return null;
        }

        internal IMappingTable[] GetMappingTableSlice(ICompositeSessionController compositeSession, long start, long end)
        {
            // Both guards return an empty slice; UseMappingTables also repeats the input check
            // made here.
            if (xAxisMapping.ParameterInputs.Count == 0)
            {
                return new IMappingTable[0];
            }

            if (!UseMappingTables)
            {
                return new IMappingTable[0];
            }

            return this.mappingTables.GetMappingTableSlice(compositeSession, start, end);
        }

        /// <summary>
        /// Gate used by most members: inputs must exist now, a container controller must have been
        /// supplied, and tables must have been created at construction.
        /// </summary>
        private bool UseMappingTables => HasParameterInputs && compositeSessionContainerController != null && mappingTables != null;
    }
}
