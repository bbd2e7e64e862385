using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace RENVINIX.Atlas.Api.Core
{
    /// <summary>
    /// A wrapper around a simple uint denoting colour values.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit)]
    public struct AtlasColor : IEquatable<AtlasColor>
    {
        /// <summary>
        /// Same channel values as AtlasColors.Transparent: alpha 0 with white RGB. The string
        /// constructor starts from this value before parsing.
        /// </summary>
        public static readonly AtlasColor Default = new AtlasColor(0, 255, 255, 255);
        #region Private Members

        /// <summary>
        /// The colour value for constructing a colour object based on the ARGB value for this colour.
        /// </summary>
        [FieldOffset(0)]
        private readonly uint colorValue;

        /// <summary>
        /// The a value encompassed within the colour.
        /// </summary>
        [NonSerialized, FieldOffset(0)]
        private byte a;

        /// <summary>
        /// The r value encompassed within the colour.
        /// </summary>
        [NonSerialized, FieldOffset(1)]
        private byte r;

        /// <summary>
        /// The g value encompassed within the colour.
        /// </summary>
        [NonSerialized, FieldOffset(2)]
        private byte g;

        /// <summary>
        /// The b value encompassed within the colour.
        /// </summary>
        [NonSerialized, FieldOffset(3)]
        private byte b;

        /// <summary>
        /// A private backing variable for performance so we don't have to keep making a string every time Value gets called.
        /// </summary>
        [NonSerialized, FieldOffset(8)]
        private string colorString;

        #endregion
        #region Public Properties

        /// <summary>
        /// Reads and writes the colour as a hex string. A read formats it once and caches it. A
        /// write parses it through FromString.
        /// </summary>
        public string Value
        {
            // Builds "#AARRGGBB" from the four channel bytes, for example opaque red gives
            // "#FFFF0000". It is cached in colorString until the next parse.
            get => colorString ?? (colorString = string.Format($"#{a:X2}{r:X2}{g:X2}{b:X2}"));
            set => FromString(value);
        }

        #endregion
        #region Constructor

        /// <summary>
        /// A null or whitespace string gives transparent. Any other string must be "#RRGGBB" or
        /// "#AARRGGBB", otherwise an ArgumentException is thrown.
        /// </summary>
        public AtlasColor(string color)
        {
            // A struct constructor must assign every field before FromString can be called on
            // this. colorValue shares its four bytes with a, r, g and b, so the channel writes
            // below replace this zero.
            colorValue = 0;
            // can't call default this, so we're just doing what default does
            this.a = AtlasColor.Default.A;
            this.r = AtlasColor.Default.R;
            this.g = AtlasColor.Default.G;
            this.b = AtlasColor.Default.B;
            colorString = null;
            FromString(color);
        }

        /// <summary>
        /// colorValue is zeroed first, then overwritten byte by byte through the overlapping
        /// channel fields. Afterwards it holds a, r, g, b in memory order; on a little-endian
        /// machine that is a | r &lt;&lt; 8 | g &lt;&lt; 16 | b &lt;&lt; 24.
        /// </summary>
        public AtlasColor(byte a, byte r, byte g, byte b)
        {
            colorValue = 0;
            this.a = a;
            this.r = r;
            this.g = g;
            this.b = b;
            colorString = null;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the byte value of the A channel of this colour.
        /// </summary>
        public byte A => a;

        /// <summary>
        /// Gets the byte value of the R channel of this colour.
        /// </summary>
        public byte R => r;

        /// <summary>
        /// Gets the byte value of the G channel of this colour.
        /// </summary>
        public byte G => g;

        /// <summary>
        /// Gets the byte value of the B channel of this colour.
        /// </summary>
        public byte B => b;

        /// <summary>
        /// The colour value encompassed within this colour.
        /// </summary>
        public uint ColorValue => colorValue;

        #endregion
        #region Public Methods

        /// <summary>
        /// Gets the opposite contrast shade of this colour, ie: If it's dark, it will return white, if it's light, it will return black.
        /// </summary>
        /// <returns>The contrast shade to ensure visibility.</returns>
        public AtlasColor GetContrastShade()
        {
            // Weighted luminance scaled to 0..1, then inverted. White gives 1 - 255/255 = 0, so it
            // returns Black. Black gives 1 - 0 = 1, so it returns White.
            var ratioOfLuminance = 1 - (0.299 * this.R + 0.587 * this.G + 0.114 * this.B) / 255;
            // Colours with more than half luminance count as light and get a black contrast shade.
            // Exactly 0.5 falls to White.
            if (ratioOfLuminance < 0.5)
            {
                return AtlasColors.Black;
            }
            return AtlasColors.White;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Sets the colour based on the input string value, in the format of:
        /// 
        /// #AARRGGBB
        /// #RRGGBB
        /// </summary>
        /// <param name="color">The colour.</param>
        /// <exception cref="ArgumentException">If the colour is invalid.</exception>
        private void FromString(string color)
        {
            // Null, empty or whitespace input resets to the transparent channels rather than
            // throwing.
            if (string.IsNullOrWhiteSpace(color))
            {
                this.a = AtlasColors.Transparent.A;
                this.r = AtlasColors.Transparent.R;
                this.g = AtlasColors.Transparent.G;
                this.b = AtlasColors.Transparent.B;
                colorString = null;
            }
            else
            {
                // for speed
                if (color != colorString)
                {
                    // Validation accepts only lengths 7 and 9, so the Substring calls below stay
                    // inside the string.
                    var length = color.Length;
                    ValidateColorString(color, length);
                    var skip = 0;
                    // Nine characters means an alpha pair follows '#'. The RGB pairs then start
                    // two characters later.
                    if (length == 9)
                    {
                        skip = 2;
                        a = byte.Parse(color.Substring(1, 2), NumberStyles.AllowHexSpecifier);
                        colorString = color;
                    }
                    else
                    {
                        // Six-digit input is treated as fully opaque. The cached string is widened
                        // to the eight-digit form, so "#112233" is cached as "#FF112233".
                        a = 255;
                        colorString = "#FF" + color.Substring(1);
                    }
                    // Only NumberStyles.AllowHexSpecifier is used, so a non-hex pair makes
                    // byte.Parse throw FormatException. The channels read before that point are
                    // already changed.
                    r = byte.Parse(color.Substring(1 + skip, 2), NumberStyles.AllowHexSpecifier);
                    g = byte.Parse(color.Substring(3 + skip, 2), NumberStyles.AllowHexSpecifier);
                    b = byte.Parse(color.Substring(5 + skip, 2), NumberStyles.AllowHexSpecifier);
                }
            }
        }

        /// <summary>
        /// The only checks here are the length and the leading '#'. The hex digits themselves are
        /// checked later by byte.Parse.
        /// </summary>
        private static void ValidateColorString(string color, int length)
        {
            switch (length)
            {
                case 7: // #RRGGBB
                case 9: // #AARRGGBB
                    if (!color.StartsWith("#", StringComparison.Ordinal))
                        throw new ArgumentException("Invalid color string specified: " + color);
                    break;
                default:
                    throw new ArgumentException("Invalid color string specified: " + color);
            }
        }

        #endregion
        #region Operators

        /// <summary>
        /// Compares the packed value, so two colours that differ only in alpha are unequal.
        /// Transparent and White differ this way.
        /// </summary>
        public static bool operator ==(AtlasColor color1, AtlasColor color2)
        {
            return color1.colorValue == color2.colorValue;
        }

        public static bool operator !=(AtlasColor color1, AtlasColor color2)
        {
            return color1.colorValue != color2.colorValue;
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Attempts to convert the passed in object into a AtlasColor object.
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        /// <returns>True if passed in object is a Colour object, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            // Any non-AtlasColor object, including a boxed null, compares unequal.
            return obj is AtlasColor && Equals((AtlasColor) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same packed value that equality uses, so equal colours always hash alike.
            return colorValue.GetHashCode();
        }

        /// <summary>
        /// Gets the String representation of the Value property.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        #endregion
        #region IEquatable<AtlasColor>

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(AtlasColor other)
        {
            return this.colorValue == other.colorValue;
        }

        #endregion
    }
}
