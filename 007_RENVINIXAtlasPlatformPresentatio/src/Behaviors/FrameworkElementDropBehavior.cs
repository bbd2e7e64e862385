/*
 * Makes the associated element a drop target and forwards its drag and drop events to virtual
 * hooks that subclasses override. DataTypes is filled lazily from a DataContext that implements
 * IDroppable on the first drag enter or preview drop. Once set, it is kept for the life of the
 * behavior. SetDragDropEffects turns that list into the effect shown to the user. Detaching clears
 * AllowDrop and removes every subscription made in OnAttached.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using RENVINIX.Atlas.Api.Presentation;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Behavior for representing a drop target
    /// </summary>
    [ExcludeFromCodeCoverage]
	public class FrameworkElementDropBehavior : Behavior<FrameworkElement>
	{
		/// <summary>
		/// Data formats this target accepts; null until an IDroppable DataContext supplies them.
		/// </summary>
		protected Type[] DataTypes;

		protected virtual void OnAssociatedObjectDragEnter(object sender, DragEventArgs e) { }
		protected virtual void OnAssociatedObjectPreviewDragEnter(object sender, DragEventArgs e) { }
		protected virtual void OnAssociatedObjectDragLeave(object sender, DragEventArgs e) { }
		protected virtual void OnAssociatedObjectDragOver(object sender, DragEventArgs e) { }
		protected virtual void OnAssociatedObjectPreviewDragOver(object sender, DragEventArgs e) { }
		protected virtual void OnAssociatedObjectDrop(object sender, DragEventArgs e) { }
		protected virtual void OnAssociatedObjectPreviewDrop(object sender, DragEventArgs e) { }
		protected virtual void OnAssociatedObjectGiveFeedback(object sender, GiveFeedbackEventArgs e) { }

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.AllowDrop = true;
			// The bubbling DragEnter calls the preview hook and the tunnelling PreviewDragEnter
			// calls the DragEnter hook, and OnDetaching removes this same pairing.
			AssociatedObject.DragEnter += HandleAssociatedObjectPreviewDragEnter;
			AssociatedObject.PreviewDragEnter += HandleAssociatedObjectDragEnter;
			AssociatedObject.DragOver += HandleAssociatedObjectDragOver;
			AssociatedObject.PreviewDragOver += HandleAssociatedObjectPreviewDragOver;
			AssociatedObject.DragLeave += HandleAssociatedObjectDragLeave;
			AssociatedObject.Drop += HandleAssociatedObjectDrop;
			AssociatedObject.PreviewDrop += HandleAssociatedObjectPreviewDrop;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.AllowDrop = false;
			AssociatedObject.PreviewDragEnter -= HandleAssociatedObjectDragEnter;
			AssociatedObject.DragEnter -= HandleAssociatedObjectPreviewDragEnter;
			AssociatedObject.DragOver -= HandleAssociatedObjectDragOver;
			AssociatedObject.PreviewDragOver -= HandleAssociatedObjectPreviewDragOver;
			AssociatedObject.DragLeave -= HandleAssociatedObjectDragLeave;
			AssociatedObject.Drop -= HandleAssociatedObjectDrop;
			AssociatedObject.PreviewDrop -= HandleAssociatedObjectPreviewDrop;
		}
		
		private void HandleAssociatedObjectPreviewDragOver(object sender, DragEventArgs e)
		{
			OnAssociatedObjectPreviewDragOver(sender, e);
		}
		
		/// <summary>
		/// Gives None unless at least one accepted type is present in the dragged data, then All; a
		/// null DataTypes always gives None.
		/// </summary>
		protected virtual void SetDragDropEffects(DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
				if(DataTypes != null && DataTypes.Any(dataType => e.Data.GetDataPresent(dataType)))
				{
				e.Effects = DragDropEffects.All;
			}
		}

		private void HandleAssociatedObjectPreviewDragEnter(object sender, DragEventArgs e)
		{
			// Only the first lookup reads the DataContext; a later change of DataContext does not
			// replace a list already taken.
			if (DataTypes == null)
			{
				if (AssociatedObject.DataContext is IDroppable droppable) {
					DataTypes = droppable.DataTypes;
				}
			}

			OnAssociatedObjectPreviewDragEnter(sender, e);

			e.Handled = true;
		}

		private void HandleAssociatedObjectDragEnter(object sender, DragEventArgs e)
		{
			if (DataTypes == null)
			{
				if (AssociatedObject.DataContext is IDroppable droppable) {
					DataTypes = droppable.DataTypes;
				}
			}

			OnAssociatedObjectDragEnter(sender, e);

			// Marking the tunnelling PreviewDragEnter handled also marks the paired bubbling
			// DragEnter handled, so ordinary handlers here and on ancestors do not receive it.
			e.Handled = true;
		}

		private void HandleAssociatedObjectDragLeave(object sender, DragEventArgs e)
		{
			OnAssociatedObjectDragLeave(sender, e);
		}

		private void HandleAssociatedObjectDragOver(object sender, DragEventArgs e)
		{
			OnAssociatedObjectDragOver(sender, e);
		}

		private void HandleAssociatedObjectDrop(object sender, DragEventArgs e)
		{
			OnAssociatedObjectDrop(sender, e);
		}
		
		private void HandleAssociatedObjectPreviewDrop(object sender, DragEventArgs e)
		{
			if (DataTypes == null)
			{
				if (AssociatedObject.DataContext is IDroppable droppable) {
					DataTypes = droppable.DataTypes;
				}
			}
			
			OnAssociatedObjectPreviewDrop(sender, e);
		}
	}
}
