namespace System
{
    using System.Globalization;

    /// <summary>
    /// Extensions for Object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Tests whether given object is a numeric value (int, double, float, etc.)
        /// </summary>
        /// <returns>true, if numeric</returns>
        public static bool IsNumericType(this object instance)
        {
            if (instance == null)
            {
                return false;
            }

            // GetTypeCode reports an enum's underlying integral code, so boxed enums count as
            // numeric. Char and Boolean do not.
            switch (Type.GetTypeCode(instance.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts the given object to the corresponding int.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="defaultValue">The default value, if the conversion fails.</param>
        /// <returns>The int.</returns>
        public static int ToInt(this object value, int defaultValue = 0)
        {
            // ReSharper disable once RedundantStringFormatCall - Suppressing string.Format() warning here because format is used for custom object that converts to a string.
            var result = int.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out var i);
            // The value is parsed from its invariant string form with NumberStyles.Any. So "1,000"
            // gives 1000, " 42 " gives 42 and "3.0" gives 3. Text such as "3.5", null (which
            // formats as empty) or out-of-range numbers returns defaultValue.
            return !result ? defaultValue : i;
        }

        /// <summary>
        /// Swaps the values of the two variables
        /// </summary>
        /// <typeparam name="T">The variables' type</typeparam>
        /// <param name="lhs">The left variable to be swapped</param>
        /// <param name="rhs">The right variable to be swapped</param>
        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            var temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// Tries to convert the provided boxed value to long.
        /// </summary>
        /// <param name="value">Boxed numeric value.</param>
        /// <param name="round">Indicates whether to round value to nearest integer. By default false.</param>
        /// <param name="result">Converted long or 0.</param>
        /// <returns>True when value could be converted to long.</returns>
        public static bool TryUnboxToLong(this object value, bool round, out long result)
        {
            // Null and every non-numeric type return false with result set to 0.
            if (value == null)
            {
                result = 0;
                return false;
            }

            // A boxed enum reports its underlying code here and unboxes to that type.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                    // Each case unboxes to the exact boxed type before widening. Unboxing a boxed
                    // int straight to long would throw InvalidCastException.
                    result = (sbyte)value;
                    return true;
                case TypeCode.Byte:
                    result = (byte)value;
                    return true;
                case TypeCode.Int16:
                    result = (short)value;
                    return true;
                case TypeCode.UInt16:
                    result = (ushort)value;
                    return true;
                case TypeCode.Int32:
                    result = (int)value;
                    return true;
                case TypeCode.UInt32:
                    result = (uint)value;
                    return true;
                case TypeCode.Int64:
                    result = (long)value;
                    return true;
                case TypeCode.UInt64:
                    // In the default unchecked context, values above long.MaxValue wrap to
                    // negative. For example, ulong.MaxValue becomes -1.
                    result = (long)(ulong)value;
                    return true;
                case TypeCode.Single:
                    // Without round the cast truncates toward zero, so 2.7 gives 2 and -2.7 gives
                    // -2. Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
                    result = round ? (long)Math.Round((float)value) : (long)(float)value;
                    return true;
                case TypeCode.Double:
                    result = round ? (long)Math.Round((double)value) : (long)(double)value;
                    return true;
                case TypeCode.Decimal:
                    // The decimal-to-long conversion throws OverflowException for values outside
                    // the long range instead of returning false.
                    result = round ? (long)Math.Round((decimal)value) : (long)(decimal)value;
                    return true;
                default:
                    result = 0;
                    return false;
            }
        }
    }
}
