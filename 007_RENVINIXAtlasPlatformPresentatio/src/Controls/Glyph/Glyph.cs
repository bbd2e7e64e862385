/*
 * Templated control that describes a glyph through dependency properties: a source string, a width
 * and a height, a stretch mode, a stroke thickness, and fill and stroke brushes. The static
 * constructor keys the default style to Glyph, so the control's look comes from a theme style for
 * this type. Changes to the source and the brushes invalidate rendering, while changes to size,
 * stretch and stroke invalidate arrangement. Width and height each have a coercion callback:
 * non-negative values pass through, and a negative value makes the callback set the property back
 * to its 16-unit default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Controls.Glyph
{
    public class Glyph
        : Control
    {
        #region Static Variable

        static Glyph()
        {
            // Without this override the control would use the base Control style and would have no
            // template of its own.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Glyph), new FrameworkPropertyMetadata(typeof(Glyph)));
        }

        #endregion Static Variable

        #region Default Values

        /// <summary>
        /// A glyph with no brushes set is drawn with a light gray fill and a black stroke.
        /// </summary>
        private static readonly Brush DefaultFillBrush = Brushes.LightGray;

        private static readonly Brush DefaultStrokeBrush = Brushes.Black;

        /// <summary>
        /// A stroke thickness of zero means no outline by default.
        /// </summary>
        private static readonly double DefaultGlyphStroke = 0.0;

        /// <summary>
        /// No glyph source until one is set or bound.
        /// </summary>
        private static readonly string DefaultGlyphSource = null;
        private static readonly double DefaultGlyphHeight = 16;

        private static readonly double DefaultGlyphWidth = 16;

        private static readonly Stretch DefaultGlyphStretch = Stretch.None;

        #endregion Default Values

        #region Dependency Properties

        public static readonly DependencyProperty GlyphSourceProperty = DependencyProperty.Register(
            "GlyphSource", typeof(string), typeof(Glyph),
            new FrameworkPropertyMetadata(
                DefaultGlyphSource, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered without a change callback; only the coercion callback checks the value, and
        /// the AffectsArrange flag makes a change re-run layout arrangement.
        /// </summary>
        public static readonly DependencyProperty GlyphHeightProperty = DependencyProperty.Register(
            "GlyphHeight", typeof(double), typeof(Glyph),
            new FrameworkPropertyMetadata(
                DefaultGlyphHeight,
                FrameworkPropertyMetadataOptions.AffectsArrange,
                null,
                CoerceGlyphHeight));

        public static readonly DependencyProperty GlyphWidthProperty = DependencyProperty.Register(
            "GlyphWidth", typeof(double), typeof(Glyph),
            new FrameworkPropertyMetadata(
                DefaultGlyphWidth,
                FrameworkPropertyMetadataOptions.AffectsArrange,
                null,
                CoerceGlyphWidth));

        /// <summary>
        /// Stretch.None by default, so the glyph keeps its own size unless a stretch mode is
        /// chosen.
        /// </summary>
        public static readonly DependencyProperty GlyphStretchProperty =
            DependencyProperty.Register(
                "GlyphStretch", typeof(Stretch), typeof(Glyph),
                new FrameworkPropertyMetadata(DefaultGlyphStretch, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty GlyphStrokeProperty =
            DependencyProperty.Register(
                "GlyphStroke", typeof(double), typeof(Glyph),
                new FrameworkPropertyMetadata(DefaultGlyphStroke, FrameworkPropertyMetadataOptions.AffectsArrange));


        public static readonly DependencyProperty FillBrushProperty = DependencyProperty.Register(
            "FillBrush", typeof(Brush), typeof(Glyph), new FrameworkPropertyMetadata(
                DefaultFillBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeBrushProperty =
            DependencyProperty.Register(
                "StrokeBrush", typeof(Brush), typeof(Glyph),
                new FrameworkPropertyMetadata(DefaultStrokeBrush, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion Dependency Properties

        #region Public Properties

        /// <summary>
        /// Bindable(OneWay) marks the property for designers as a one-way binding target; it does
        /// not limit the bindings WPF allows at runtime.
        /// </summary>
        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        public string GlyphSource
        {
            get => (string)GetValue(GlyphSourceProperty);
            set => SetValue(GlyphSourceProperty, value);
        }

        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        public double GlyphHeight
        {
            get => (double)GetValue(GlyphHeightProperty);
            set => SetValue(GlyphHeightProperty, value);
        }

        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        public double GlyphWidth
        {
            get => (double)GetValue(GlyphWidthProperty);
            set => SetValue(GlyphWidthProperty, value);
        }

        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        public Stretch GlyphStretch
        {
            get => (Stretch)GetValue(GlyphStretchProperty);
            set => SetValue(GlyphStretchProperty, value);
        }

        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double GlyphStroke
        {
            get => (double)GetValue(GlyphStrokeProperty);

            set => SetValue(GlyphStrokeProperty, value);
        }

        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        public Brush FillBrush
        {
            get => (Brush)GetValue(FillBrushProperty);

            set => SetValue(FillBrushProperty, value);
        }

        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        public Brush StrokeBrush
        {
            get => (Brush)GetValue(StrokeBrushProperty);
            set => SetValue(StrokeBrushProperty, value);
        }

        #endregion Public Properties

        #region Property Coercion

        /// <summary>
        /// Non-negative heights, including 0, are returned unchanged. For -5, the callback assigns
        /// DefaultGlyphHeight (16) to the property and then returns -5 as the result of the
        /// original coercion.
        /// </summary>
        private static object CoerceGlyphHeight(DependencyObject element, object value)
        {
            var newHeight = (double)value;
            var s = (Glyph)element;
            if (newHeight >= 0)
            {
                return newHeight;
            }

            // Setting the property from inside its own coercion starts a nested set with 16, which
            // this callback passes through because 16 is non-negative.
            s.GlyphHeight = DefaultGlyphHeight;
            return newHeight;
        }

        /// <summary>
        /// Works like CoerceGlyphHeight, with DefaultGlyphWidth (16) assigned when the width is
        /// negative.
        /// </summary>
        private static object CoerceGlyphWidth(DependencyObject element, object value)
        {
            var newWidth = (double)value;
            var s = (Glyph)element;
            if (newWidth >= 0)
            {
                return newWidth;
            }

            s.GlyphWidth = DefaultGlyphWidth;

            return newWidth;
        }

        #endregion Property Coercion
    }
}
