using System;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Representations of both the time value and the equivalent generic (xAxisMapping calculated) value of the manual offset.
    /// Users of this type can retrieve the complementary value via the To* methods.
    /// </summary>
    public struct ManualOffset : IEquatable<ManualOffset>
    {
        /// <summary>
        /// The time offset.
        /// </summary>
        public long Time { get; }

        /// <summary>
        /// The generic offset.
        /// </summary>
        public double Generic { get; }

        /// <summary>
        /// A zero value.
        /// </summary>
        public static readonly ManualOffset Zero = new ManualOffset(0, 0);

        /// <summary>
        /// Initializes a new ManualOffset value.
        /// </summary>
        /// <param name="timeValue">The time value.</param>
        /// <param name="genericValue">The generic value.</param>
        public ManualOffset(long timeValue, double genericValue)
        {
            Time = timeValue;
            Generic = genericValue;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        public bool Equals(ManualOffset other)
        {
            // Time is compared exactly, while Generic goes through ExtendedMath.Is instead of ==.
            // The operators and Equals(object) all use this rule.
            return Time == other.Time && ExtendedMath.Is(Generic, other.Generic);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object other)
        {
            // Null or any other type gives false; a boxed ManualOffset is unboxed and compared by
            // the rule above.
            return other is ManualOffset && Equals((ManualOffset)other);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing in a checked
            // build.
            unchecked
            {
                return (Time.GetHashCode() * 397) ^ Generic.GetHashCode();
            }
        }

        /// <summary>
        /// Indicates whether the values are equal.
        /// </summary>
        public static bool operator == (ManualOffset left, ManualOffset right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Indicates whether the values are not equal.
        /// </summary>
        public static bool operator != (ManualOffset left, ManualOffset right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Returns the double, generic value.
        /// </summary>
        public double ToGenericOffset(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance)
        {
            return ToGenericOffset(compositeSessionController, xAxisMappingInstance, Time, Generic);
        }

        /// <summary>
        /// Returns the double, generic value.
        /// </summary>
        public static double ToGenericOffset(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance, long timeValue, double genericValue)
        {
            if (xAxisMappingInstance == null)
            {
                // With no axis mapping, the time is divided by 1e9 (for example 2,500,000,000
                // gives 2.5), and the stored generic value is ignored.
                return timeValue / 1000000000.0;
            }

            // A non-zero stored generic value is returned as is, ahead of any conversion from
            // time.
            if (ExtendedMath.IsNot(genericValue, 0))
            {
                return genericValue;
            }

            long startTime;
            int sign;
            // A zero time, or no start time to measure from, gives 0.0 instead of a conversion.
            if (timeValue == 0 || !GetStartTime(compositeSessionController, out startTime, out sign, genericValue))
            {
                return 0.0;
            }
            // The time span is mapped from startTime; sign is applied to the span and again to the
            // result.
            var relativeValue = xAxisMappingInstance.GetValueFromRelativeMovement(compositeSessionController, startTime, timeValue * sign);
            return relativeValue * sign;
        }

        /// <summary>
        /// Returns the time value.
        /// </summary>
        public long ToTimeOffset(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance)
        {
            return ToTimeOffset(compositeSessionController, xAxisMappingInstance, Time, Generic);
        }

        /// <summary>
        /// Returns the time value.
        /// </summary>
        public static long ToTimeOffset(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance, long timeValue, double genericValue)
        {
            if (xAxisMappingInstance == null)
            {
                // With no axis mapping, the stored time is returned unchanged.
                return timeValue;
            }

            long startTime;
            int sign;
            // A zero generic value, or no start time, gives 0.
            if (ExtendedMath.Is(genericValue, 0) || !GetStartTime(compositeSessionController, out startTime, out sign, genericValue))
            {
                return 0;
            }

            // In whole-session mode a negative generic value sets sign to -1, so the positive
            // distance is mapped and the delta negated. For generic -3, start 1000 and mapped time
            // 1500, the result is -500.
            var delta = xAxisMappingInstance.CalculateTimeFromValue(compositeSessionController, startTime,
                PanningDirection.Right, genericValue * sign) - startTime;
            return delta * sign;
        }

        /// <summary>
        /// Returns true if StartTime is correctly retrieved.
        /// </summary>
        private static bool GetStartTime(ICompositeSessionController compositeSessionController, out long startTime, out int sign, double genericValue)
        {
            // Out parameters must be set on every path, including the false returns, so the
            // defaults come first.
            startTime = 0;
            sign = 1;
            if (compositeSessionController.SessionCompareMode.IsWholeSessionMode())
            {
                startTime = compositeSessionController.StartTime;
                // Only whole-session mode takes the sign from the generic value; the lap branch
                // always leaves sign at 1.
                sign = genericValue < 0 ? -1 : 1;
            }
            else
            {
                ILap lap = compositeSessionController.GetLapUnderCurrentPoint();

                if (lap == null)
                {
                    return false;
                }
                // The lap under the current point is kept only if its trigger source is
                // DisplayRange or PitLane; any other lap is replaced by the fastest lap.
                if (lap.TriggerSource != TriggerSource.DisplayRange && lap.TriggerSource != TriggerSource.PitLane)
                {
                    lap = compositeSessionController.GetFastestLap();
                }
                // Checked again because the fastest lap may have replaced the first result.
                if (lap == null)
                {
                    return false;
                }
                startTime = lap.StartTime;
            }
            return true;
        }
    }
}
