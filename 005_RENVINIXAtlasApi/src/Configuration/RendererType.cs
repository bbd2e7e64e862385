/*
 * Renderer kinds. The first six take values 0 to 5 and carry Description text for display. The
 * later names are pinned to 6 to 9 without descriptions, so the two groups never share a value.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Configuration;

public enum RendererType
{
  [Description("WPF Bitmap")]
  WpfBitmap,
  [Description("WPF Direct2D")]
  WpfDirect2D,
  [Description("Windows Forms Bitmap")]
  WindowsFormsBitmap,
  [Description("WPF Direct3D")]
  WpfDirect3D,
  [Description("Windows Forms Direct3D")]
  WindowsFormsDirect3D,
  [Description("WPF Drawing Context Rendering")]
  WpfDrawingContext,
  // Names other versions use.
  CPU = 6,
  HardwareAccelerationBitmap = 7,
  HardwareAccelerationDirectX = 8,
  Software = 9
}
