using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Properties;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Represents the model of a color bar.
    /// </summary>
    /// <seealso cref="EntityBase" />
    [System.Serializable]
    public class ColorBarModel : EntityBase
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBarModel" /> class.
        /// </summary>
        public ColorBarModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBarModel" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        public ColorBarModel(string title)
        {
            Type = ColorBarType.Continuous;
            // Every new bar starts continuous with its own fresh copy of the default gradient;
            // instances never share a segment array.
            Segments = CreateDefaultColorBar();
            Title = title ??
                    Resources.DefaultColorBarName;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets the segments.
        /// </summary>
        [XmlArray("Segments"), XmlArrayItem(typeof(ColorBarSegmentModel))]
        public ColorBarSegmentModel[] Segments { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public ColorBarType Type { get; set; }

        #endregion Public Properties

        /// <inheritdoc />
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // A bar that still carries the default title counts as the built-in bar. Its saved
            // type and segments are dropped and rebuilt, so edits to a bar with that title do not
            // survive a load.
            if (Title == Resources.DefaultColorBarName)
            {
                Type = ColorBarType.Continuous;
                Segments = null;
            }

            // Covers both the reset above and saved data that has no segments.
            if (Segments == null)
            {
                Segments = CreateDefaultColorBar();
            }
        }

        #region Private Methods

        private static ColorBarSegmentModel[] CreateDefaultColorBar()
        {
            // Ten segments with values 9 down to 0, running from red through yellows to white. The
            // array is ordered from the highest value to the lowest.
            return new[]
            {
                CreateSegment("#FFFF0000", 9),
                CreateSegment("#FFFF3D00", 8),
                CreateSegment("#FFFF7500", 7),
                CreateSegment("#FFFFAD00", 6),
                CreateSegment("#FFFFE600", 5),
                CreateSegment("#FFFFFF1F", 4),
                CreateSegment("#FFFFFF57", 3),
                CreateSegment("#FFFFFF8F", 2),
                CreateSegment("#FFFFFFC7", 1),
                CreateSegment("#FFFFFFFF", 0)
            };
        }

        private static ColorBarSegmentModel CreateSegment(string color, double value)
        {
            return new ColorBarSegmentModel
            {
                Color = new AtlasColor(color),
                Value = value
            };
        }

        #endregion Private Methods
    }
}
