/*
 * Lists the per-parameter settings a controller exposes. Encoding details that mirror IParameter,
 * such as bit shift and direction, byte order, data and error bit masks, data type and data
 * source, are read-only, while display and analysis settings such as color, critical and warning
 * limits, display range, distribution bounds, filter, format string, sample mode, trend type,
 * units and y-scale mode are settable.
 */
using RENVINIX.Atlas.Api.Core;
using SELNEVO.Core;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterControllerProperties
    {
        string AdditionalMarkers { get; set; }

        string ApplicationName { get; }

        short BitShift { get; }

        string BitShiftDirection { get; }

        string ByteOrder { get; }

        bool ClipTrace { get; set; }

        AtlasColor Color { get; set; }

        double CriticalMaximum { get; set; }

        double CriticalMinimum { get; set; }

        string DataBitMask { get; }

        string DataSource { get; }

        string DataType { get; }

        /// <summary>
        /// Read-only, beside the settable Color.
        /// </summary>
        AtlasColor DefaultColor { get; }

        double DisplayMaximum { get; set; }

        double DisplayMinimum { get; set; }

        /// <summary>
        /// Read-only, while Name is settable.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Distribution bounds are ints, unlike the double display, critical and warning bounds.
        /// </summary>
        int DistributionMaximum { get; set; }

        int DistributionMinimum { get; set; }

        string ErrorBitMask { get; }

        FilterType FilterType { get; set; }

        double FilterFrequency { get; set; }

        string FormatString { get; set; }

        string FullDescription { get; }

        string Identifier { get; }

        bool InterpolateBetweenSamples { get; set; }

        bool WeightedStatistics { get; set; }

        bool IsFunction { get; }

        bool IsHidden { get; set; }

        bool LimitLeadingEdge { get; set; }

        int MaxDisplayCharactersLimit { get; set; }

        string Name { get; set; }

        int NumberOfDisplayCharacters { get; set; }

        /// <summary>
        /// Uses the SampleMode type that ICompositePdaAdapter.GetNextData also takes.
        /// </summary>
        SampleMode SampleMode { get; set; }

        double SampleValueOffset { get; set; }

        bool ShowCornerFrequency { get; set; }

        bool ShowCriticalLimits { get; set; }

        bool ShowUnits { get; set; }

        bool ShowWarningLimits { get; set; }

        TrendType TrendType { get; set; }

        [SuppressMessage("Naming", "CA1720:Identifiers should not contain type names", Justification = "Needs to map to Units concept")]
        string Units { get; set; }

        double WarningMaximum { get; set; }

        double WarningMinimum { get; set; }

        ParameterYScaleMode YScaleMode { get; set; }

        bool IsDifference { get; set; }
    }
}
