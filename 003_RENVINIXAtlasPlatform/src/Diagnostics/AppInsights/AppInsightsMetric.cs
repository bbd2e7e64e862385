/*
 * Collects values for one named metric and reports them in batches. Callers add values and extra
 * properties through TrackValue and TrackAdditionalInformation, and both go into the current
 * MetricAggregator. A background loop started by the constructor wakes every 60 seconds, swaps in
 * a fresh aggregator and, if the old one holds any values, turns it into a metric telemetry item
 * and sends it. Shutdown cancels the wait, so the loop makes one last swap and send before it
 * ends. Disposal clears the aggregator, so later tracking calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Platform.Diagnostics.Extensions;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

public sealed class AppInsightsMetric : DisposableBase, ITelemetryMetric
{
	private static readonly TimeSpan AggregationPeriod = TimeSpan.FromSeconds(60.0);

	private readonly ILogger logger;

	private readonly ITelemetryClientAdapter telemetryClient;

	private readonly IMetricTelemetryFactory metricTelemetryFactory;

	/// <summary>
	/// Cancelled by Shutdown; this both cuts the current wait short and ends the loop after that
	/// last batch.
	/// </summary>
	private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

	/// <summary>
	/// Swapped atomically by SwapAggregator; set to null on disposal, which turns TrackValue and
	/// TrackAdditionalInformation into no-ops through their null-conditional calls.
	/// </summary>
	private MetricAggregator aggregator;

	public string Name { get; }

	internal AppInsightsMetric(string name, ITelemetryClientAdapter telemetryClient, ILogger logger, IMetricTelemetryFactory metricTelemetryFactory)
	{
		Name = name;
		aggregator = new MetricAggregator(DateTimeOffset.UtcNow);
		this.telemetryClient = telemetryClient;
		this.logger = logger;
		this.metricTelemetryFactory = metricTelemetryFactory;
		Task.Run(AggregatorLoopAsync);
	}

	public void Shutdown()
	{
		cancellationTokenSource.Cancel();
	}

	public void TrackAdditionalInformation(Dictionary<string, string> additionalInformation)
	{
		aggregator?.TrackAdditionalInformation(additionalInformation);
	}

	public void TrackValue(double value)
	{
		aggregator?.TrackValue(value);
	}

	protected override void OnDisposeManagedResources()
	{
		aggregator = null;
		cancellationTokenSource.Dispose();
	}

	private async Task AggregatorLoopAsync()
	{
		while (!base.IsDisposed && !cancellationTokenSource.IsCancellationRequested)
		{
			try
			{
				await WaitAggregationPeriodAsync().ConfigureAwait(continueOnCapturedContext: false);
				MetricAggregator metricAggregator = SwapAggregator();
				if (metricAggregator?.Count > 0)
				{
					SendMetric(metricAggregator);
				}
			}
			catch (Exception ex)
			{
				LogAggregatorException(ex);
			}
		}
	}

	private async Task WaitAggregationPeriodAsync()
	{
		try
		{
			await Task.Delay(AggregationPeriod, cancellationTokenSource.Token).ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (OperationCanceledException)
		{
		}
	}

	private MetricAggregator SwapAggregator()
	{
		MetricAggregator newAggregator = new MetricAggregator(DateTimeOffset.UtcNow);
		return Interlocked.Exchange(ref aggregator, newAggregator);
	}

	private void SendMetric(MetricAggregator prevAggregator)
	{
		// Reads the field after the swap, so the period spans from the old aggregator's start to
		// its replacement's start.
		TimeSpan aggregationPeriod = prevAggregator.ComputeAggregationPeriod(aggregator);
		var metricTelemetry = metricTelemetryFactory.Create(Name, prevAggregator, aggregationPeriod);
		telemetryClient.Track(metricTelemetry);
	}

	private void LogAggregatorException(Exception ex)
	{
		logger.Error("AppInsightsMetric " + Name + " AggregatorLoop exception", ex);
	}
}
