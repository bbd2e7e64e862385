/*
 * Closes the generic drag behavior over FrameworkElement so markup can attach it.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    [ExcludeFromCodeCoverage]
	public class FrameworkElementDragBehavior : DragBehavior<FrameworkElement>
	{
	}
}
