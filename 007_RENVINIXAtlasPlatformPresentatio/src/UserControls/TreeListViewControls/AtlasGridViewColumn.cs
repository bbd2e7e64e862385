using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.TreeListViewControls
{
    /// <summary>
    /// Acts similar to DataGridTextColumn.
    /// </summary>
    public sealed class AtlasGridViewColumn : GridViewColumn
    {
        /// <summary>
        /// Set the default column width
        /// </summary>
        private const int DefaultColumnWidth = 100;

        /// <summary>
        /// Set this property if you want the column width to be fixed, as DataGrid columns appear on a similar way.
        /// Ex: FixedWidth="4000" makes the column width always 4000.
        /// Without it the column keeps its normal width.
        /// </summary>
        public static readonly DependencyProperty FixedWidthProperty = DependencyProperty.Register("FixedWidth", typeof(double), typeof(AtlasGridViewColumn),
            new FrameworkPropertyMetadata(double.NaN, OnFixedWidthChanged));

        /// <summary>
        /// Attatched Property to hide and show the column.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof (bool), typeof (AtlasGridViewColumn),
                new UIPropertyMetadata(true, OnIsVisibleChanged));

        /// <summary>
        /// Widths remembered per column Name across all instances, so two columns sharing a Name
        /// share one stored width.
        /// </summary>
        private static readonly Dictionary<string, double> OriginalColumnWidths = new Dictionary<string, double>();

        /// <summary>
        /// Initializes static members of the <see cref="AtlasGridViewColumn"/> class.
        /// </summary>
        static AtlasGridViewColumn()
        {
            // Routes every Width change through OnCoerceWidth so a fixed width overrides user
            // resizing.
            WidthProperty.OverrideMetadata(typeof(AtlasGridViewColumn), new FrameworkPropertyMetadata(null, OnCoerceWidth));
        }

        /// <summary>
        /// Gets or sets the fixed width of the column.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public double FixedWidth
        {
            get => (double)GetValue(FixedWidthProperty);
            set => SetValue(FixedWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the is visible.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>True/False</returns>
        public static bool GetIsVisible(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsVisibleProperty);
        }

        /// <summary>
        /// Sets the is visible.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetIsVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVisibleProperty, value);
        }

        /// <summary>
        /// Sets the binding.
        /// </summary>
        /// <param name="dp">The dp.</param>
        /// <param name="binding">The binding.</param>
        /// <returns>Returns a reference to the 
        /// <see cref="T:System.Windows.Data.BindingExpressionBase"/> created to manage the binding between the target and source properties.
        /// </returns>
        public BindingExpressionBase SetBinding(DependencyProperty dp, BindingBase binding)
        {
            return BindingOperations.SetBinding(this, dp, binding);
        }

        /// <summary>
        /// Called when [coerce width].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="baseValue">The base value.</param>
        /// <returns>The fixed width if set, otherwise the base value.</returns>
        private static object OnCoerceWidth(DependencyObject d, object baseValue)
        {
            var column = d as AtlasGridViewColumn;
            // NaN and values of zero or below mean no fixed width, so the normal width is kept.
            if (column != null && column.FixedWidth > 0 && !double.IsNaN(column.FixedWidth))
            {
                return column.FixedWidth;
            }

            return baseValue;
        }

        /// <summary>
        /// Called when [fixed width changed].
        /// </summary>
        /// <param name="o">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var thisColumn = o as AtlasGridViewColumn;

            // Re-coerces Width so a new FixedWidth takes effect at once and clearing it restores
            // the base width.
            thisColumn?.CoerceValue(WidthProperty);
        }

        /// <summary>
        /// Called when [is visible changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisColumn = d as AtlasGridViewColumn;
            if (thisColumn == null)
            {
                return;
            }
            var key = thisColumn.Name ?? string.Empty;
            if (!GetIsVisible(thisColumn))
            {
                // A positive width already stored is kept, so hiding twice does not overwrite it
                // with 0.
                if (OriginalColumnWidths.ContainsKey(key) && OriginalColumnWidths[key] > 0)
                {
                    thisColumn.Width = 0;
                }
                else
                {
                    // Stores the current width before collapsing so showing the column can restore
                    // it; a NaN auto width is stored as is.
                    OriginalColumnWidths[key] = thisColumn.Width;
                    thisColumn.Width = 0;
                }
            }
            else
            {
                // set the width.
                if (thisColumn.Width <= 0)
                {
                    // set the width either to the original or a default value.
                    if (OriginalColumnWidths[key] > 0)
                    {
                        // Assumes the Name was stored by an earlier hide; showing a column that
                        // was never hidden with a width of 0 or less throws on the missing key.
                        thisColumn.Width = OriginalColumnWidths[key];
                    }
                    else
                    {
                        // Used when the stored width is 0 or less.
                        thisColumn.Width = DefaultColumnWidth;
                    }
                }
            }
        }
    }
}
