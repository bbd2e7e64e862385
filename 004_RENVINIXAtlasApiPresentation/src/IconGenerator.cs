/*
 * Renders small WPF icons into bitmaps and caches them: a two-state icon chosen by a bool, a
 * colored session tag, the same tag with a contrasting triangle on top, and a wider tag paired
 * with a pin image. The static constructor builds every shape's point list once and freezes it,
 * and each Polygon the private factories create shares that list. Each public method takes its own
 * lock and looks up its own cache by key. Only on a miss does it build the shape, lay it out,
 * render it to a RenderTargetBitmap, freeze the bitmap and store it. Entries are never removed, so
 * repeat calls with the same key return the same bitmap instance.
 */
using RENVINIX.Atlas.Api.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace RENVINIX.Atlas.Api.Presentation
{
    public static class IconGenerator
    {
        /// <summary>
        /// Three points spanning x 19 to 27 and y 2 to 9, a range that falls inside the
        /// 29-unit-wide bitmaps made by CreateSessionTagIconWithCheck.
        /// </summary>
        private static readonly PointCollection CheckMarkPoints;

        /// <summary>
        /// Outline 10 units wide and 12 tall: top edge at y 0, sides down to y 12, and a notch
        /// rising to (5, 9) between the bottom corners; the last point repeats the first.
        /// </summary>
        private static readonly PointCollection SessionTagPoints;

        /// <summary>
        /// Three points that the Polygon closes into a downward-pointing triangle with corners (0,
        /// 4.5) and (10, 4.5) and apex (5, 9), all inside the session tag's 10-by-12 area.
        /// </summary>
        private static readonly PointCollection SessionLockTagPoints;

        /// <summary>
        /// Point list that CreateCollapsePolygon picks when its argument is true; its coordinates
        /// stay within x 1.1 to 10 and y 0.7 to 9.7.
        /// </summary>
        private static readonly PointCollection CollapsedPoints;

        /// <summary>
        /// Point list used when CreateCollapsePolygon's argument is false, with the same bounding
        /// range as CollapsedPoints.
        /// </summary>
        private static readonly PointCollection UncollapsedPoints;

        /// <summary>
        /// Holds one bitmap per distinct color, added on first request and never emptied, so it
        /// grows with the number of colors asked for.
        /// </summary>
        private static readonly Dictionary<AtlasColor, RenderTargetBitmap> SessionTagIconCache = new Dictionary<AtlasColor, RenderTargetBitmap>();
        /// <summary>
        /// Guards only SessionTagIconCache; each cache has its own lock, so building one kind of
        /// icon doesn't block the others.
        /// </summary>
        private static readonly object SessionTagIconCacheLock = new object();

        /// <summary>
        /// Same scheme as SessionTagIconCache, for tags drawn with the triangle on top.
        /// </summary>
        private static readonly Dictionary<AtlasColor, RenderTargetBitmap> SessionLockTagIconCache = new Dictionary<AtlasColor, RenderTargetBitmap>();
        private static readonly object SessionLockTagIconCacheLock = new object();

        /// <summary>
        /// Keyed by the collapsed flag, so it holds at most two bitmaps.
        /// </summary>
        private static readonly Dictionary<bool, RenderTargetBitmap> CollapseIconCache = new Dictionary<bool, RenderTargetBitmap>();
        private static readonly object CollapseIconCacheLock = new object();

        /// <summary>
        /// Keyed by a one-letter state prefix followed by the color's string form, so the checked
        /// and unchecked variants of one color are kept apart.
        /// </summary>
        private static readonly Dictionary<String, RenderTargetBitmap> SessionTagIconWithCheckCache = new Dictionary<string, RenderTargetBitmap>();
        private static readonly object SessionTagIconWithCheckCacheLock = new object();

        /// <summary>
        /// The runtime runs this once, before any static member is used, so every point list is
        /// built and frozen before the first icon is drawn.
        /// </summary>
        static IconGenerator()
        {
            SessionTagPoints = new PointCollection()
            {
                new Point(0, 0),
                new Point(0, 12),
                new Point(5, 9),
                new Point(10, 12),
                new Point(10, 0),
                new Point(0, 0)
            };
            // Freezing makes the list read-only and usable from any thread, which lets every
            // Polygon built later share this one instance.
            SessionTagPoints.Freeze();

            SessionLockTagPoints = new PointCollection()
            {
                new Point(0, 4.5),
                new Point(5, 9),
                new Point(10, 4.5)
            };
            SessionLockTagPoints.Freeze();

            CollapsedPoints = new PointCollection()
            {
                new Point(5.568999767303467, 2.187000036239624),
                new Point(5.465000152587891, 2.187000036239624),
                new Point(5.377999782562256, 2.2219998836517334),
                new Point(5.309000015258789, 2.2920000553131104),
                new Point(4.7829999923706055, 2.816999912261963),
                new Point(4.714000225067139, 2.885999917984009),
                new Point(4.678999900817871, 2.9730000495910645),
                new Point(4.678999900817871, 3.0769999027252197),
                new Point(4.678999900817871, 3.180999994277954),
                new Point(4.714000225067139, 3.2679998874664307),
                new Point(4.7829999923706055, 3.3369998931884766),
                new Point(5.875, 4.428999900817871),
                new Point(2.9749999046325684, 4.428999900817871),
                new Point(2.875, 4.428999900817871),
                new Point(2.7880001068115234, 4.466000080108643),
                new Point(2.7149999141693115, 4.539000034332275),
                new Point(2.6419999599456787, 4.611999988555908),
                new Point(2.6050000190734863, 4.698999881744385),
                new Point(2.6050000190734863, 4.798999786376953),
                new Point(2.6050000190734863, 5.538000106811523),
                new Point(2.6050000190734863, 5.638999938964844),
                new Point(2.6419999599456787, 5.724999904632568),
                new Point(2.7149999141693115, 5.797999858856201),
                new Point(2.7880001068115234, 5.872000217437744),
                new Point(2.875, 5.9079999923706055),
                new Point(2.9749999046325684, 5.9079999923706055),
                new Point(2.9749999046325684, 5.9079999923706055),
                new Point(5.875, 5.9079999923706055),
                new Point(4.7829999923706055, 7),
                new Point(4.710000038146973, 7.072999954223633),
                new Point(4.672999858856201, 7.159999847412109),
                new Point(4.672999858856201, 7.260000228881836),
                new Point(4.672999858856201, 7.260000228881836),
                new Point(4.672999858856201, 7.360000133514404),
                new Point(4.710000038146973, 7.447000026702881),
                new Point(4.7829999923706055, 7.519999980926514),
                new Point(5.309000015258789, 8.045999526977539),
                new Point(5.377999782562256, 8.114999771118164),
                new Point(5.465000152587891, 8.149999618530273),
                new Point(5.568999767303467, 8.149999618530273),
                new Point(5.672999858856201, 8.149999618530273),
                new Point(5.760000228881836, 8.114999771118164),
                new Point(5.828999996185303, 8.045999526977539),
                new Point(7.920000076293945, 5.953999996185303),
                new Point(8.446000099182129, 5.428999900817871),
                new Point(8.515000343322754, 5.359000205993652),
                new Point(8.550000190734863, 5.271999835968018),
                new Point(8.550000190734863, 5.168000221252441),
                new Point(8.550000190734863, 5.065000057220459),
                new Point(8.515000343322754, 4.978000164031982),
                new Point(8.446000099182129, 4.9079999923706055),
                new Point(7.920000076293945, 4.382999897003174),
                new Point(5.828999996185303, 2.2920000553131104),
                new Point(5.760000228881836, 2.2219998836517334),
                new Point(5.672999858856201, 2.187000036239624),
                new Point(5.568999767303467, 2.187000036239624),
                new Point(3.3359999656677246, 1.3270000219345093),
                new Point(4.015999794006348, 0.9300000071525574),
                new Point(4.757999897003174, 0.7310000061988831),
                new Point(5.563000202178955, 0.7310000061988831),
                new Point(6.368000030517578, 0.7310000061988831),
                new Point(7.110000133514404, 0.9300000071525574),
                new Point(7.789999961853027, 1.3270000219345093),
                new Point(8.470000267028809, 1.7230000495910645),
                new Point(9.008000373840332, 2.26200008392334),
                new Point(9.404999732971191, 2.940999984741211),
                new Point(9.800999641418457, 3.621000051498413),
                new Point(10, 4.363999843597412),
                new Point(10, 5.168000221252441),
                new Point(10, 5.973999977111816),
                new Point(9.800999641418457, 6.716000080108643),
                new Point(9.404999732971191, 7.395999908447266),
                new Point(9.008000373840332, 8.076000213623047),
                new Point(8.470000267028809, 8.61400032043457),
                new Point(7.789999961853027, 9.010000228881836),
                new Point(7.110000133514404, 9.406999588012695),
                new Point(6.368000030517578, 9.604999542236328),
                new Point(5.563000202178955, 9.604999542236328),
                new Point(4.757999897003174, 9.604999542236328),
                new Point(4.015999794006348, 9.406999588012695),
                new Point(3.3359999656677246, 9.010000228881836),
                new Point(2.6559998989105225, 8.61400032043457),
                new Point(2.118000030517578, 8.076000213623047),
                new Point(1.7209999561309814, 7.395999908447266),
                new Point(1.3250000476837158, 6.716000080108643),
                new Point(1.1260000467300415, 5.973999977111816),
                new Point(1.1260000467300415, 5.168000221252441),
                new Point(1.1260000467300415, 4.363999843597412),
                new Point(1.3250000476837158, 3.621000051498413),
                new Point(1.7209999561309814, 2.940999984741211),
                new Point(2.118000030517578, 2.26200008392334),
                new Point(2.6559998989105225, 1.7230000495910645),
                new Point(3.3359999656677246, 1.3270000219345093)
            };
            CollapsedPoints.Freeze();

            UncollapsedPoints = new PointCollection()
            {
                new Point(8.543999671936035, 5.173999786376953),
                new Point(8.543999671936035, 5.071000099182129),
                new Point(8.508999824523926, 4.984000205993652),
                new Point(8.4399995803833, 4.914000034332275),
                new Point(7.914000034332275, 4.388999938964844),
                new Point(7.84499979019165, 4.318999767303467),
                new Point(7.757999897003174, 4.284999847412109),
                new Point(7.6539998054504395, 4.284999847412109),
                new Point(7.550000190734863, 4.284999847412109),
                new Point(7.464000225067139, 4.318999767303467),
                new Point(7.394000053405762, 4.388999938964844),
                new Point(6.302000045776367, 5.480000019073486),
                new Point(6.302000045776367, 2.5799999237060547),
                new Point(6.302000045776367, 2.4800000190734863),
                new Point(6.265999794006348, 2.3940000534057617),
                new Point(6.192999839782715, 2.321000099182129),
                new Point(6.119999885559082, 2.246999979019165),
                new Point(6.0329999923706055, 2.2109999656677246),
                new Point(5.932000160217285, 2.2109999656677246),
                new Point(5.192999839782715, 2.2109999656677246),
                new Point(5.0929999351501465, 2.2109999656677246),
                new Point(5.00600004196167, 2.246999979019165),
                new Point(4.933000087738037, 2.321000099182129),
                new Point(4.860000133514404, 2.3940000534057617),
                new Point(4.823999881744385, 2.4800000190734863),
                new Point(4.823999881744385, 2.5799999237060547),
                new Point(4.823999881744385, 5.480000019073486),
                new Point(3.7320001125335693, 4.388999938964844),
                new Point(3.6579999923706055, 4.315999984741211),
                new Point(3.572000026702881, 4.2789998054504395),
                new Point(3.4719998836517334, 4.2789998054504395),
                new Point(3.371000051498413, 4.2789998054504395),
                new Point(3.2839999198913574, 4.315999984741211),
                new Point(3.2109999656677246, 4.388999938964844),
                new Point(2.686000108718872, 4.914000034332275),
                new Point(2.617000102996826, 4.984000205993652),
                new Point(2.5820000171661377, 5.071000099182129),
                new Point(2.5820000171661377, 5.173999786376953),
                new Point(2.5820000171661377, 5.2779998779296875),
                new Point(2.617000102996826, 5.364999771118164),
                new Point(2.686000108718872, 5.434999942779541),
                new Point(4.7769999504089355, 7.526000022888184),
                new Point(5.302999973297119, 8.050999641418457),
                new Point(5.372000217437744, 8.121000289916992),
                new Point(5.459000110626221, 8.156000137329102),
                new Point(5.563000202178955, 8.156000137329102),
                new Point(5.666999816894531, 8.156000137329102),
                new Point(5.754000186920166, 8.121000289916992),
                new Point(5.822999954223633, 8.050999641418457),
                new Point(6.348999977111816, 7.526000022888184),
                new Point(8.4399995803833, 5.434999942779541),
                new Point(8.508999824523926, 5.364999771118164),
                new Point(8.543999671936035, 5.2779998779296875),
                new Point(8.543999671936035, 5.173999786376953),
                new Point(9.404999732971191, 2.940999984741211),
                new Point(9.800999641418457, 3.621000051498413),
                new Point(10, 4.363999843597412),
                new Point(10, 5.168000221252441),
                new Point(10, 5.973999977111816),
                new Point(9.800999641418457, 6.716000080108643),
                new Point(9.404999732971191, 7.395999908447266),
                new Point(9.008000373840332, 8.076000213623047),
                new Point(8.470000267028809, 8.61400032043457),
                new Point(7.789999961853027, 9.010000228881836),
                new Point(7.110000133514404, 9.406999588012695),
                new Point(6.368000030517578, 9.604999542236328),
                new Point(5.563000202178955, 9.604999542236328),
                new Point(4.757999897003174, 9.604999542236328),
                new Point(4.015999794006348, 9.406999588012695),
                new Point(3.3359999656677246, 9.010000228881836),
                new Point(2.6549999713897705, 8.61400032043457),
                new Point(2.118000030517578, 8.076000213623047),
                new Point(1.722000002861023, 7.395999908447266),
                new Point(1.3250000476837158, 6.716000080108643),
                new Point(1.1260000467300415, 5.973999977111816),
                new Point(1.1260000467300415, 5.168000221252441),
                new Point(1.1260000467300415, 4.363999843597412),
                new Point(1.3250000476837158, 3.621000051498413),
                new Point(1.722000002861023, 2.940999984741211),
                new Point(2.118000030517578, 2.26200008392334),
                new Point(2.6549999713897705, 1.7239999771118164),
                new Point(3.3359999656677246, 1.3270000219345093),
                new Point(4.015999794006348, 0.9300000071525574),
                new Point(4.757999897003174, 0.7310000061988831),
                new Point(5.563000202178955, 0.7310000061988831),
                new Point(6.368000030517578, 0.7310000061988831),
                new Point(7.110000133514404, 0.9300000071525574),
                new Point(7.789999961853027, 1.3270000219345093),
                new Point(8.470000267028809, 1.7239999771118164),
                new Point(9.008000373840332, 2.26200008392334),
                new Point(9.404999732971191, 2.940999984741211)
            };
            UncollapsedPoints.Freeze();

            CheckMarkPoints = new PointCollection()
            {
                new Point(19,5),
                new Point(22,9),
                new Point(27,2)
            };
            CheckMarkPoints.Freeze();
        }

        /// <summary>
        /// Returns the cached bitmap for isCollapsed and draws it in white on the first request;
        /// repeat calls with the same flag return the same frozen instance.
        /// </summary>
        public static ImageSource CreateCollapseIcon(bool isCollapsed)
        {
            RenderTargetBitmap icon;

            // The lookup and the Add share one lock, so two threads asking for a missing key can't
            // both build it, and Add never meets an existing key, which would throw.
            lock (CollapseIconCacheLock)
            {
                // On a hit the stored bitmap is returned without redrawing; on a miss the icon is
                // built while the lock is still held.
                if (!CollapseIconCache.TryGetValue(isCollapsed, out icon))
                {
                    var polygon = CreateCollapsePolygon(isCollapsed);
                    polygon.Fill = new SolidColorBrush(AtlasColors.White.ToMediaColor());
                    // Measure and then Arrange lay the shape out; Render draws an element as laid
                    // out, so skipping them leaves nothing drawn.
                    polygon.Measure(new Size(10, 12));
                    // Polygon's default Stretch of None draws points at their own coordinates, so
                    // the (2, 2) offset shifts the shape: a point at (10, 9.6) lands near pixel
                    // (12, 11.6) of the 16-pixel bitmap.
                    polygon.Arrange(new Rect(new Point(2, 2), new Size(16, 16)));

                    // At 96 DPI one layout unit is one pixel, giving a 16-by-16 pixel image whose
                    // premultiplied alpha leaves everything outside the shape transparent.
                    icon = new RenderTargetBitmap(16, 16, 96, 96, PixelFormats.Pbgra32);
                    icon.Render(polygon);
                    // Freezing makes the bitmap read-only and shareable across threads, which lets
                    // one cached instance be handed to every caller.
                    icon.Freeze();
                    // Stored only after Freeze, so every cached bitmap is already read-only.
                    CollapseIconCache.Add(isCollapsed, icon);
                }
            }
            return icon;
        }

        /// <summary>
        /// Returns one cached tag bitmap per color, filled with that color's media color and laid
        /// out exactly like the collapse icon.
        /// </summary>
        public static ImageSource CreateSessionTagIcon(AtlasColor color)
        {
            RenderTargetBitmap icon;

            lock (SessionTagIconCacheLock)
            {
                if (!SessionTagIconCache.TryGetValue(color, out icon))
                {
                    // draw no connector icon using color
                    var polygon = CreateSessionTagPolygon();
                    polygon.Fill = new SolidColorBrush(color.ToMediaColor());
                    // The tag spans 0–10 across and 0–12 down, so after the (2, 2) offset it
                    // covers pixels 2–12 across and 2–14 down.
                    polygon.Measure(new Size(10, 12));
                    polygon.Arrange(new Rect(new Point(2, 2), new Size(16, 16)));

                    icon = new RenderTargetBitmap(16, 16, 96, 96, PixelFormats.Pbgra32);
                    icon.Render(polygon);
                    icon.Freeze();
                    SessionTagIconCache.Add(color, icon);
                }
            }
            return icon;
        }

        /// <summary>
        /// Draws the same tag as CreateSessionTagIcon and then the triangle over it in the color's
        /// contrast shade; the result is cached per color, apart from the plain tag.
        /// </summary>
        public static ImageSource CreateSessionLockTagIcon(AtlasColor color)
        {
            RenderTargetBitmap icon;

            lock (SessionLockTagIconCacheLock)
            {
                if (!SessionLockTagIconCache.TryGetValue(color, out icon))
                {
                    // draw the lock tag with no connector icon using color
                    var polygon = CreateSessionTagPolygon();
                    polygon.Fill = new SolidColorBrush(color.ToMediaColor());
                    polygon.Measure(new Size(10, 12));
                    polygon.Arrange(new Rect(new Point(2, 2), new Size(16, 16)));

                    // on top of that, draw the lock polygon
                    var lockPolygon = CreateSessionLockTagPolygon();
                    lockPolygon.Fill = new SolidColorBrush(color.GetContrastShade().ToMediaColor());
                    lockPolygon.Measure(new Size(10, 12));
                    // Same layout as the tag, so the triangle's corners land at pixels (2, 6.5),
                    // (7, 11) and (12, 6.5), inside the tag.
                    lockPolygon.Arrange(new Rect(new Point(2, 2), new Size(16, 16)));

                    icon = new RenderTargetBitmap(16, 16, 96, 96, PixelFormats.Pbgra32);
                    // Each Render adds to the pixels already in the bitmap, so the tag must be
                    // rendered first for the triangle to appear on top of it.
                    icon.Render(polygon);
                    icon.Render(lockPolygon);
                    icon.Freeze();
                    SessionLockTagIconCache.Add(color, icon);
                }
            }
            return icon;
        }

        /// <summary>
        /// Builds a 29-by-13 pixel bitmap with the tag at its left edge and a pin image to its
        /// right, cached by check state and color.
        /// </summary>
        public static ImageSource CreateSessionTagIconWithCheck(AtlasColor color, bool showCheck)
        {
            String prefix = (showCheck == true) ? "C" : "U";
            RenderTargetBitmap icon;
            // The key is the letter C or U followed by the color's string form, so two colors that
            // print the same share one entry.
            string cacheKey = prefix + color;

            lock (SessionTagIconWithCheckCacheLock)
            {
                if (!SessionTagIconWithCheckCache.TryGetValue(cacheKey, out icon))
                {

                    var polygon = CreateSessionTagPolygon();
                    polygon.Fill = new SolidColorBrush(color.ToMediaColor());
                    // Measured and arranged at the origin with no offset, so the tag fills pixels
                    // 0–10 across and 0–12 down and leaves the rest of the width for the pin.
                    polygon.Measure(new Size(29, 13));
                    polygon.Arrange(new Rect(new Size(29, 13)));

                    icon = new RenderTargetBitmap(29, 13, 96, 96, PixelFormats.Pbgra32);
                    icon.Render(polygon);
                    Image pin;
                    // The branches differ only in the image file; both load through a pack URI
                    // from the named plugin assembly, so that assembly and resource must be
                    // resolvable or the load fails.
                    if (showCheck == true)
                    {
                        pin = new Image();
                        pin.Source = new BitmapImage(new Uri("pack://application:,,,/RENVINIX.Atlas.Plugins.F1Timeline;component/Resources/Images/MetroDark/Pin16x16.png"));
                        // A zero left margin and a -10 right margin centre the image over 29 + 10
                        // = 39 units, which puts its middle near x 19.5 rather than 14.5; the -2
                        // top margin lifts it two units.
                        pin.Margin = new Thickness(0, -2, -10, 0);
                        pin.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    }
                    else
                    {
                        pin = new Image();
                        pin.Source = new BitmapImage(new Uri("pack://application:,,,/RENVINIX.Atlas.Plugins.F1Timeline;component/Resources/Images/MetroDark/Pinned16x16.png"));
                        pin.Margin = new Thickness(0, -2, -10, 0);
                        pin.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    }

                    // The pin is laid out in the same 29-by-13 box and rendered after the tag, so
                    // wherever the two overlap, the pin shows.
                    pin.Measure(new Size(29, 13));
                    pin.Arrange(new Rect(new Size(29, 13)));
                    icon.Render(pin);
                    icon.Freeze();
                    SessionTagIconWithCheckCache.Add(cacheKey, icon);
                }
            }
            return icon;
        }

        /// <summary>
        /// Each call makes a new Polygon so callers can set their own Fill and layout, while the
        /// frozen point list stays shared.
        /// </summary>
        private static Polygon CreateSessionTagPolygon()
        {
            Polygon polygon = new Polygon();
            polygon.Points = SessionTagPoints;
            return polygon;
        }

        /// <summary>
        /// Same pattern as CreateSessionTagPolygon, over the triangle points.
        /// </summary>
        private static Polygon CreateSessionLockTagPolygon()
        {
            Polygon polygon = new Polygon();
            polygon.Points = SessionLockTagPoints;
            return polygon;
        }

        /// <summary>
        /// True selects CollapsedPoints and false selects UncollapsedPoints; CreateCollapseIcon
        /// caches the rendered result per flag.
        /// </summary>
        private static Polygon CreateCollapsePolygon(bool isCollapsed)
        {
            Polygon polygon = new Polygon();
            polygon.Points = isCollapsed ? CollapsedPoints : UncollapsedPoints;
            return polygon;
        }

        /// <summary>
        /// Builds a polygon over the same frozen point list as the collapsed icon.
        /// </summary>
        private static Polygon CreateAssociateWorkbookPolygon()
        {
            Polygon polygon = new Polygon();
            polygon.Points = CollapsedPoints;
            return polygon;
        }
    }
}
