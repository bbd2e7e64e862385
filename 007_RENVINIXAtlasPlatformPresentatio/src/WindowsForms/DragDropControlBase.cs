/*
 * Windows Forms base control that lets users drag parameter set models out of one control and drop
 * them on another. A left click where ShouldStartDrag allows it arms a drag and remembers the
 * point. Once the mouse moves far enough, the models chosen for that point are wrapped in
 * DraggedParameters with this control's DragIdentifier and passed to DoDragDrop. The receiving
 * side accepts only DraggedParameters from a different identifier and raises ParametersDropped on
 * drop. Releasing the mouse before that disarms the drag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.WindowsForms;

public abstract class DragDropControlBase : UserControl
{
    private bool disposed = false;

    private Point dragStartPoint;

    private bool readyToDrag;

    /// <summary>
    /// Each instance gets its own identifier by default; controls given the same value refuse each
    /// other's drops.
    /// </summary>
    public Guid DragIdentifier { get; set; } = Guid.NewGuid();

    protected abstract IReadOnlyList<ParameterSetModel> GetParameterSetModelsToDragBasedOnClick(int x, int y);
    protected abstract bool ShouldStartDrag(int x, int y);

    protected DragDropControlBase()
    {
        this.AllowDrop = true;
        // This virtual call runs before any derived constructor body, so overrides cannot rely on
        // state set there.
        this.SubscribeToEvents();
    }

    public event EventHandler<DraggedParametersEventArgs> ParametersDropped;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Base disposal runs first; the flag then makes the unsubscribe hook run at most once.
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;

        if (disposing)
        {
            this.UnsubscribeFromEvents();
        }
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
        base.OnDragDrop(e);
        if (!e.Data.GetDataPresent(typeof(DraggedParameters)))
        {
            return;
        }

        DraggedParametersEventArgs args = new DraggedParametersEventArgs(
            ((DraggedParameters)e.Data.GetData(typeof(DraggedParameters))).ParameterSetModels);
        ParametersDropped?.Invoke(this, args);
    }

    protected override void OnDragOver(DragEventArgs e)
    {
        base.OnDragOver(e);
        e.Effect = DragDropEffects.None;

        if (!e.Data.GetDataPresent(typeof(DraggedParameters)))
        {
            return;
        }

        DraggedParameters dragData =
            (DraggedParameters)e.Data.GetData(typeof(DraggedParameters));
        // Rejects drags that started in this same control, so a control cannot drop parameters
        // onto itself.
        if (this.DragIdentifier == dragData.SourceDisplayIdentifier)
        {
            e.Effect = DragDropEffects.None;
            return;
        }

        e.Effect = DragDropEffects.All;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button != MouseButtons.Left)
        {
            return;
        }

        if (this.ShouldStartDrag(e.X, e.Y))
        {
            this.readyToDrag = true;
            this.dragStartPoint = new Point(e.X, e.Y);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (!this.readyToDrag)
        {
            return;
        }

        // Returns only while the movement stays under the system minimum drag distance on both
        // axes, so passing either threshold alone starts the drag.
        if (Math.Abs(e.X - this.dragStartPoint.X) < System.Windows.SystemParameters.MinimumHorizontalDragDistance &&
            Math.Abs(e.Y - this.dragStartPoint.Y) < System.Windows.SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        // Cleared before DoDragDrop, which blocks until the drop ends, so later mouse moves do not
        // start a second drag.
        this.readyToDrag = false;
        IReadOnlyList<ParameterSetModel> models =
            this.GetParameterSetModelsToDragBasedOnClick(this.dragStartPoint.X, this.dragStartPoint.Y);

        DraggedParameters dragData = new DraggedParameters(this.DragIdentifier, models);
        DataObject data = new DataObject();
        data.SetData(dragData);
        this.DoDragDrop(data, DragDropEffects.Copy);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (this.readyToDrag)
        {
            this.readyToDrag = false;
        }
    }

    protected virtual void SubscribeToEvents()
    {
    }

    protected virtual void UnsubscribeFromEvents()
    {
    }
}
