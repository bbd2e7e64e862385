/*
 * Draws an indeterminate progress line. The IsLoading change callback starts or stops a repeating
 * animation of a private Progress value from 0 to 1 over 1.5 seconds. Because Progress affects
 * rendering, each animated value leads to OnRender, which maps it to a segment 30% of the width
 * and clips that segment to the element.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.Loading
{
    /// <summary>
    /// A thin line that shows work in progress: while IsLoading is true a segment in the
    /// indicator colour runs along it from left to right, over and over.
    /// </summary>
    public class LoaderLine : FrameworkElement
    {
        public static readonly DependencyProperty IndicatorColorProperty = DependencyProperty.Register(
            nameof(IndicatorColor), typeof(Brush), typeof(LoaderLine),
            new FrameworkPropertyMetadata(Brushes.DodgerBlue, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register(
            nameof(IsLoading), typeof(bool), typeof(LoaderLine),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, HandleIsLoadingChanged));

        /// <summary>
        /// Private, so only the animation changes it; AffectsRender makes every animated value
        /// redraw the line.
        /// </summary>
        private static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            "Progress", typeof(double), typeof(LoaderLine),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The constructor sets Height to this value, and OnRender never draws a rectangle thinner
        /// than it.
        /// </summary>
        private const double LineThickness = 2;
        private const double SegmentFraction = 0.3;

        public LoaderLine()
        {
            this.Height = LineThickness;
        }

        public Brush IndicatorColor
        {
            get => (Brush)this.GetValue(IndicatorColorProperty);
            set => this.SetValue(IndicatorColorProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)this.GetValue(IsLoadingProperty);
            set => this.SetValue(IsLoadingProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn while idle, or before layout has given the line a width.
            if (!this.IsLoading || this.ActualWidth <= 0)
            {
                return;
            }

            // The segment enters from the left edge and leaves at the right one, clipped to the line.
            var segmentWidth = this.ActualWidth * SegmentFraction;
            var progress = (double)this.GetValue(ProgressProperty);
            // The segment covers the width plus its own length, so it starts fully off the left
            // edge and ends fully off the right. With ActualWidth 100, segmentWidth is 30.
            // Progress 0 gives left -30, so nothing is drawn; 0.5 gives left 35, so the segment
            // runs from 35 to 65; 1 gives left 100, so nothing is drawn.
            var left = (progress * (this.ActualWidth + segmentWidth)) - segmentWidth;
            var start = Math.Max(0, left);
            var end = Math.Min(this.ActualWidth, left + segmentWidth);
            if (end > start)
            {
                drawingContext.DrawRectangle(this.IndicatorColor, null, new Rect(start, 0, end - start, Math.Max(this.ActualHeight, LineThickness)));
            }
        }

        private static void HandleIsLoadingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var loaderLine = (LoaderLine)sender;
            if ((bool)eventArgs.NewValue)
            {
                var animation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1.5))) { RepeatBehavior = RepeatBehavior.Forever };
                loaderLine.BeginAnimation(ProgressProperty, animation);
            }
            else
            {
                // Passing null removes the animation, so Progress goes back to its default of 0.
                // OnRender draws nothing anyway once IsLoading is false.
                loaderLine.BeginAnimation(ProgressProperty, null);
            }
        }
    }
}
