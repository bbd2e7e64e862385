using System;
using System.Linq;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Controllers
{
	/// <summary>
	/// Picks and applies the visible time window of a composite session from a lap-based source,
	/// falling back to a default range when no lap gives one.
	/// </summary>
	internal class TimebaseInteractionAssistant : ITimebaseInteractionAssistant
	{
		/// <summary>
		/// Starting value for ActualMinimumTimebase until a TimebaseRange signal replaces it; used
		/// as the trailing window length of a running session.
		/// </summary>
		internal const long DefaultMinimumTimebase = 15000000000L;
		internal const long DefaultMaximumPermittedZoom = 3600000000000L;

		/// <summary>
		/// The subscription stays for the life of the bus, so every later TimebaseRange signal
		/// overwrites ActualMinimumTimebase.
		/// </summary>
		public TimebaseInteractionAssistant(ISignalBus signalBus)
		{
			ActualMinimumTimebase = DefaultMinimumTimebase;

			signalBus.Subscribe<TimebaseRange>(HandleTimeBaseRangeChanged);
		}

		public long ActualMinimumTimebase { get; private set; }

		public void SetTimebase(ICompositeSessionController compositeSession, TimebaseSource timebaseSource)
		{
			/*is it a live session that hasn't received any data yet?
			 *  set timebase to default
			 */
			if (compositeSession.State == SessionState.Running)
			{
				// Running sessions always take the trailing default window, whatever source was
				// asked for.
				SetDefaultTimebase(compositeSession);
				return;
			}

			DataRange timebase = null;

			switch (timebaseSource)
			{
				case TimebaseSource.Initial:
				case TimebaseSource.Fastest:
				{
					// Only the first lap flagged fastest is used; with none, the shortest lap is
					// taken instead.
					ILap fastestLap = compositeSession.Laps.FirstOrDefault(x => x.IsFastest);
					if (fastestLap != null)
					{
						timebase = TimebaseForInterval(fastestLap, compositeSession);
					}
					else
					{
						/*
						 * no fastest lap, so find shortest lap or repeat timer
						*/
						timebase = GetTimebaseOfShortestIntervalIn(compositeSession);
					}
					break;
				}
				case TimebaseSource.Last:
				{
					var laps = compositeSession.Laps;

					if (laps.Any())
					{
						// LastOrDefault gives null when no lap is significant with a lap time, so
						// the Any check alone does not guarantee a lap here.
						ILap lastLap = laps.LastOrDefault(IsValidLap);
						if (lastLap != null)
						{
							timebase = TimebaseForInterval(lastLap, compositeSession);
						}
					}

					break;
				}
				case TimebaseSource.Short:
				{
					/*
					 * find shortest valid lap
					*/
					timebase = GetTimebaseOfShortestIntervalIn(compositeSession);
					break;
				}
				case TimebaseSource.Across:
				{
					/*
					 * find across all valid
					*/
					timebase = GetTimebaseAcrossTimedIntervalsIn(compositeSession);
					break;
				}
				case TimebaseSource.Entire:
				{
					/*
					 * use start/end of complete session
					*/
					timebase = new DataRange(compositeSession.StartTime, compositeSession.EndTime);
					break;
				}
				default:
				{
					// Unknown enum values fail loudly rather than leaving the view unchanged.
					throw new InvalidOperationException($"Unknown timebase source '{timebaseSource}'");
				}
			}

			/*
			 * did we get a valid range?
			*/
			if (timebase != null)
			{
				SetTimebase(compositeSession, timebase);
			}
			else
			{
				/*
				 * don't has valid lap info so fall back to don't care (short lap or repeat)
				*/
				SetDefaultTimebase(compositeSession);
			}
		}

		public void SetTimebase(ICompositeSessionController compositeSession, long timebaseStart, long timebaseEnd)
		{
			SetTimebase(compositeSession, new DataRange(timebaseStart, timebaseEnd));
		}

		/// <summary>
		/// The cast truncates, e.g. a range from 10 to 15 gives 12.
		/// </summary>
		private static long CalculateMidpointOf(IDataRange dataRange)
		{
			return (long) ExtendedMath.Lerp(dataRange.Start, dataRange.End, 0.5);
		}

		/// <summary>
		/// Spans from the start of the first valid lap to the end of the last one, or to the
		/// session end when that lap is still open; null when no lap is valid.
		/// </summary>
		private static DataRange GetTimebaseAcrossTimedIntervalsIn(ICompositeSessionController compositeSession)
		{
			ILap firstLap = null;
			ILap lastLap = null;

			foreach (var lap in compositeSession.Laps.Where(IsValidLap))
			{
				if (firstLap == null)
				{
					firstLap = lap;
				}

				lastLap = lap;
			}

			if (firstLap == null)
			{
				return null;
			}

			return new DataRange(firstLap.StartTime, lastLap.EndTime ?? compositeSession.EndTime);
		}

		/// <summary>
		/// Returns the timebase over the shortest lap time in the laps. Significant laps are preferred to non-significant ones.
		/// If none of the laps are significant, laps of all significance will be considered.
		/// </summary>
		private static DataRange GetTimebaseOfShortestIntervalIn(ICompositeSessionController compositeSession)
		{
			// Laps without a lap time count as long.MaxValue and never beat the strict less-than
			// test, so they are never chosen.
			long shortestIntervalDuration = long.MaxValue;
			ILap shortestIntervalLap = null;

			foreach (var lap in compositeSession.Laps.Where(lap => lap.IsSignificantLap))
			{
				long lapDuration = lap.LapTime ?? long.MaxValue;
				if (lapDuration < shortestIntervalDuration)
				{
					shortestIntervalDuration = lapDuration;
					shortestIntervalLap = lap;
				}
			}

			// Falls back to laps of any significance only when no significant lap has a lap time.
			if (shortestIntervalLap == null)
			{
				foreach (var lap in compositeSession.Laps)
				{
					long lapDuration = lap.LapTime ?? long.MaxValue;
					if (lapDuration < shortestIntervalDuration)
					{
						shortestIntervalDuration = lapDuration;
						shortestIntervalLap = lap;
					}
				}
			}

			if (shortestIntervalLap == null)
			{
				return null;
			}

			return TimebaseForInterval(shortestIntervalLap, compositeSession);
		}

		/// <summary>
		/// A valid lap is significant and has a lap time.
		/// </summary>
		private static bool IsValidLap(ILap lap)
		{
			if (!lap.IsSignificantLap)
			{
				return false;
			}

			return lap.LapTime.HasValue;
		}

		private static void SetTimebase(ICompositeSessionController compositeSession, IDataRange timebase)
		{
			// set intelligently based on whether session is running or not
			compositeSession.SetTimebase(timebase, compositeSession.State != SessionState.Running);
			// The point goes to the middle of the window, so it always lies inside the new
			// timebase.
			compositeSession.SetPoint(CalculateMidpointOf(timebase), false);
		}

		/// <summary>
		/// An open lap with no end time is closed at the session end.
		/// </summary>
		private static DataRange TimebaseForInterval(ILap interval, ICompositeSessionController compositeSession)
		{
			return new DataRange(interval.StartTime, interval.EndTime ?? compositeSession.EndTime);
		}

		private void HandleTimeBaseRangeChanged(TimebaseRange rangeLength)
		{
			// Set the timebase length
			ActualMinimumTimebase = rangeLength.Data;
		}

		private void SetDefaultTimebase(ICompositeSessionController compositeSession)
		{
			IDataRange defaultRange;

			/*
			 * session is running (Don't Care) then set to the last default interval
			 * otherwise (session is complete) set the entire duration
			 */
			if (compositeSession.State == SessionState.Running)
			{
				// A running session shows the last ActualMinimumTimebase of data, e.g. ending at
				// 100 s with 15 s gives 85 s to 100 s.
				defaultRange = new DataRange(compositeSession.EndTime - ActualMinimumTimebase, compositeSession.EndTime);
			}
			else
			{
				defaultRange = new DataRange(compositeSession.StartTime, compositeSession.EndTime);
			}

			SetTimebase(compositeSession, defaultRange);
		}
	}
}
