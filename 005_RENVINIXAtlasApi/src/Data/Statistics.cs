/*
 * Holds a fixed set of summary values for a data series, optionally tied to a lap. Each value is
 * set once by a constructor and can only be read afterwards. A caller builds an instance from
 * explicit values, from an existing instance with selected values replaced, or empty with every
 * double value NaN. The properties have no setters, so changing a value means building a new
 * instance through the copy constructor.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data
{
    public class Statistics : IStatistics
    {
        /// <summary>
        /// Every member is supplied here. Many parameters share the type double, so swapped
        /// arguments still compile without error.
        /// </summary>
        public Statistics(double delta, double maximum, double minimum, double mean, double standardDeviation,
                          long maximumTime, long minimumTime, DataStatusType maximumStatus,
                          DataStatusType minimumStatus, double sumOfSampleValues, double sumOfSquaredSampleValues,
                          int numberOfSamples, ILap lap, double absoluteMeanValue, double sumOfAbsoluteSampleValues,
                          double startValue, double endValue, double geometricMeanValue, double regressionInterceptValue,
                          double regressionSlopeValue, double regressionRSquaredValue)
        {
            this.Delta = delta;
            this.Maximum = maximum;
            this.Minimum = minimum;
            this.Mean = mean;
            this.StandardDeviation = standardDeviation;
            this.MaximumTime = maximumTime;
            this.MinimumTime = minimumTime;
            this.MaximumStatus = maximumStatus;
            this.MinimumStatus = minimumStatus;
            this.SumOfSampleValues = sumOfSampleValues;
            this.SumOfSquaredSampleValues = sumOfSquaredSampleValues;
            this.NumberOfSamples = numberOfSamples;
            this.AbsoluteMeanValue = absoluteMeanValue;
            this.EndValue = endValue;
            this.GeometricMeanValue = geometricMeanValue;
            this.Lap = lap;
            this.RegressionInterceptValue = regressionInterceptValue;
            this.RegressionRSquaredValue = regressionRSquaredValue;
            this.RegressionSlopeValue = regressionSlopeValue;
            this.StartValue = startValue;
            this.SumOfAbsoluteSampleValues = sumOfAbsoluteSampleValues;
        }

        /// <summary>
        /// Each argument left null keeps the matching value from copy, so new Statistics(existing,
        /// maximum: 5.0) differs from existing only in Maximum. copy is read only for members whose
        /// argument is null.
        /// </summary>
        public Statistics(IStatistics copy, double? delta = null, double? maximum = null, double? minimum = null,
                          double? mean = null, double? standardDeviation = null, long? maximumTime = null,
                          long? minimumTime = null, DataStatusType? maximumStatus = null, DataStatusType? minimumStatus = null,
                          double? sumOfSampleValues = null, double? sumOfSquaredSampleValues = null,
                          int? numberOfSamples = null, ILap lap = null, double? absoluteMeanValue = null, double? sumOfAbsoluteSampleValues = null,
                          double? startValue = null, double? endValue = null, double? geometricMeanValue = null, double? regressionInterceptValue = null,
                          double? regressionSlopeValue = null, double? regressionRSquaredValue = null)
        {
            this.Delta = delta ?? copy.Delta;
            this.Maximum = maximum ?? copy.Maximum;
            this.Minimum = minimum ?? copy.Minimum;
            this.Mean = mean ?? copy.Mean;
            this.StandardDeviation = standardDeviation ?? copy.StandardDeviation;
            this.MaximumTime = maximumTime ?? copy.MaximumTime;
            this.MinimumTime = minimumTime ?? copy.MinimumTime;
            this.MaximumStatus = maximumStatus ?? copy.MaximumStatus;
            this.MinimumStatus = minimumStatus ?? copy.MinimumStatus;
            this.SumOfSampleValues = sumOfSampleValues ?? copy.SumOfSampleValues;
            this.SumOfSquaredSampleValues = sumOfSquaredSampleValues ?? copy.SumOfSquaredSampleValues;
            this.NumberOfSamples = numberOfSamples ?? copy.NumberOfSamples;
            this.AbsoluteMeanValue = absoluteMeanValue ?? copy.AbsoluteMeanValue;
            this.EndValue = endValue ?? copy.EndValue;
            this.GeometricMeanValue = geometricMeanValue ?? copy.GeometricMeanValue;
            // Because null means keep, this constructor cannot clear the Lap taken from copy.
            this.Lap = lap ?? copy.Lap;
            this.RegressionInterceptValue = regressionInterceptValue ?? copy.RegressionInterceptValue;
            this.RegressionRSquaredValue = regressionRSquaredValue ?? copy.RegressionRSquaredValue;
            this.RegressionSlopeValue = regressionSlopeValue ?? copy.RegressionSlopeValue;
            this.StartValue = startValue ?? copy.StartValue;
            this.SumOfAbsoluteSampleValues = sumOfAbsoluteSampleValues ?? copy.SumOfAbsoluteSampleValues;
        }

        /// <summary>
        /// Marks every double value as NaN so it reads as absent rather than zero. MaximumTime,
        /// MinimumTime and NumberOfSamples stay 0, both statuses keep the enum's default value, and
        /// Lap stays null.
        /// </summary>
        public Statistics()
        {
            this.Delta = double.NaN;
            this.Maximum = double.NaN;
            this.Minimum = double.NaN;
            this.Mean = double.NaN;
            this.StandardDeviation = double.NaN;
            this.SumOfSampleValues = double.NaN;
            this.SumOfSquaredSampleValues = double.NaN;
            this.AbsoluteMeanValue = double.NaN;
            this.EndValue = double.NaN;
            this.GeometricMeanValue = double.NaN;
            this.RegressionInterceptValue = double.NaN;
            this.RegressionRSquaredValue = double.NaN;
            this.RegressionSlopeValue = double.NaN;
            this.StartValue = double.NaN;
            this.SumOfAbsoluteSampleValues = double.NaN;
        }

        /// <summary>
        /// Every property is get-only and is assigned once in a constructor.
        /// </summary>
        public double AbsoluteMeanValue { get; }

        public double Delta { get; }

        public double EndValue { get; }

        public double GeometricMeanValue { get; }

        /// <summary>
        /// Null after the parameterless constructor, or when both copy.Lap and the lap argument are
        /// null.
        /// </summary>
        public ILap Lap { get; }

        public double Maximum { get; }

        /// <summary>
        /// Holds the enum's default value after the parameterless constructor, as does
        /// MinimumStatus.
        /// </summary>
        public DataStatusType MaximumStatus { get; }

        public long MaximumTime { get; }

        public double Mean { get; }

        public double Minimum { get; }

        public DataStatusType MinimumStatus { get; }

        public long MinimumTime { get; }

        /// <summary>
        /// Zero after the parameterless constructor, while the sums and the mean are NaN; together
        /// these mark an empty instance.
        /// </summary>
        public int NumberOfSamples { get; }

        public double RegressionInterceptValue { get; }

        public double RegressionRSquaredValue { get; }

        public double RegressionSlopeValue { get; }

        public double StandardDeviation { get; }

        public double StartValue { get; }

        public double SumOfAbsoluteSampleValues { get; }

        public double SumOfSampleValues { get; }

        public double SumOfSquaredSampleValues { get; }
    }
}
