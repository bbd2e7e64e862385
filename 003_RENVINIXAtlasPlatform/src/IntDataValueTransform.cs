/*
 * A shared transform for integer inputs that turns numeric values into a long and leaves every
 * other value as it came in.
 */
using System;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform
{
    internal class IntDataValueTransform : IDataValueTransform
    {
        public static readonly Lazy<IntDataValueTransform> Singleton = new Lazy<IntDataValueTransform>(() => new IntDataValueTransform());

        private IntDataValueTransform()
        {
        }

        public static IntDataValueTransform Instance => Singleton.Value;
        public TransformInputType TransformInputType => TransformInputType.Integer;

        public object ApplyTo(object value)
        {
            // A non-numeric value is returned unchanged, and so is a numeric value whose unboxing
            // to long fails.
            return value.IsNumericType() ? value.TryUnboxToLong(true, out var longValue) ? longValue : value : value;
        }
    }
}
