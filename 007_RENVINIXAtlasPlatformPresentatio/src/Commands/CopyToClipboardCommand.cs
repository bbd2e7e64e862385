/*
 * Copies a bitmap snapshot of a WPF element to the clipboard, rendered at 96 DPI in Pbgra32
 * format.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Commands
{
    public class CopyToClipboardCommand : CommandBase<FrameworkElement>
    {
        public override void Execute(object parameter)
        {
            // The parameter must be a FrameworkElement, or the cast throws.
            Execute((FrameworkElement) parameter);
        }

        public override void Execute(FrameworkElement target)
        {
            // The size comes from the bounds of the element's visual subtree. The int casts
            // truncate, so bounds of 200.7 by 50.4 give a 200 by 50 bitmap.
            var rect = VisualTreeHelper.GetDescendantBounds(target);
            var bmp = new RenderTargetBitmap((int) rect.Width, (int) rect.Height, 96, 96, PixelFormats.Pbgra32);

            var dv = new DrawingVisual();
            using (var ctx = dv.RenderOpen())
            {
                var vb = new VisualBrush(target);
                // Painting through a VisualBrush into a rectangle at the origin keeps any offset
                // in the bounds from shifting the image.
                ctx.DrawRectangle(vb, null, new Rect(new Point(), rect.Size));
            }

            bmp.Render(dv);

            // A clipboard failure is passed to the element's DataContext, which must be an
            // IPrintableDisplayViewModel for that cast to succeed.
            try
            {
                Clipboard.SetImage(BitmapFrame.Create(bmp));
            }
            catch (Exception exp)
            {
                ((IPrintableDisplayViewModel) target.DataContext).OnCopyToClipboardError(exp);
            }
        }
    }
}
