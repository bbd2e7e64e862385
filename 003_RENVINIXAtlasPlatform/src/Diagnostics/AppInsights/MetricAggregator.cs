/*
 * Running totals for one reporting window that starts at StartTimestamp: count, sum, sum of
 * squares, minimum and maximum, plus merged string properties. Both tracking methods share one
 * spin lock. Average, variance and standard deviation are computed on read and are 0 when nothing
 * was tracked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

internal class MetricAggregator
{
	public DateTimeOffset StartTimestamp { get; }

	public ConcurrentDictionary<string, string> AdditionalInformation { get; }

	public double Average
	{
		get
		{
			if (Count != 0)
			{
				return Sum / (double)Count;
			}
			return 0.0;
		}
	}

	public int Count { get; private set; }

	public double Max { get; private set; }

	public double Min { get; private set; }

	public double StandardDeviation => Math.Sqrt(Variance);

	public double Sum { get; private set; }

	public double SumOfSquares { get; private set; }

	public double Variance
	{
		get
		{
			if (Count != 0)
			{
				// Population variance as the mean of squares minus the squared mean: values 2 and
				// 4 give 20/2 − 3·3 = 1, so a standard deviation of 1.
				return SumOfSquares / (double)Count - Average * Average;
			}
			return 0.0;
		}
	}

	/// <summary>
	/// Must stay non-readonly: SpinLock is a struct, and Enter and Exit on a readonly field would
	/// act on copies.
	/// </summary>
	private SpinLock trackLock;

	public MetricAggregator(DateTimeOffset startTimestamp)
	{
		StartTimestamp = startTimestamp;
		AdditionalInformation = new ConcurrentDictionary<string, string>();
	}

	public void TrackValue(double value)
	{
		bool lockTaken = false;
		try
		{
			trackLock.Enter(ref lockTaken);
			if (Count == 0 || value < Min)
			{
				Min = value;
			}
			if (Count == 0 || value > Max)
			{
				Max = value;
			}
			Count++;
			Sum += value;
			SumOfSquares += value * value;
		}
		finally
		{
			if (lockTaken)
			{
				trackLock.Exit();
			}
		}
	}

	public void TrackAdditionalInformation(Dictionary<string, string> additionalInformation)
	{
		bool lockTaken = false;
		try
		{
			trackLock.Enter(ref lockTaken);
			foreach (KeyValuePair<string, string> item in additionalInformation)
			{
				if (!AdditionalInformation.TryAdd(item.Key, item.Value))
				{
					// A repeated key keeps earlier values: "a" and then "b" for the same key gives
					// "a,b".
					AdditionalInformation[item.Key] = AdditionalInformation[item.Key] + "," + item.Value;
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				trackLock.Exit();
			}
		}
	}
}
