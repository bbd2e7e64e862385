using System;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// Shows a numeric value as the character with that code; other values are left as they are.
    /// </summary>
    internal class CharDataValueTransform : IDataValueTransform
    {
        public static readonly Lazy<CharDataValueTransform> Singleton = new Lazy<CharDataValueTransform>(() => new CharDataValueTransform());

        private CharDataValueTransform()
        {
        }

        public static CharDataValueTransform Instance => Singleton.Value;
        public TransformInputType TransformInputType => TransformInputType.Integer;

        public object ApplyTo(object value)
        {
            return value.IsNumericType() && value.TryUnboxToLong(true, out var longValue) && longValue >= char.MinValue && longValue <= char.MaxValue
                ? (char)longValue
                : value;
        }
    }
}
