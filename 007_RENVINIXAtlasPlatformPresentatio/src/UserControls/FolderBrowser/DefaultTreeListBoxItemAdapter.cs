/*
 * Adapts TreeNodeViewModel items for an Actipro TreeListBox by reading and writing each node's
 * state properties for the control. Items of any other type get null children, null path and
 * search text, and false for every flag except selectability, which defaults to true. The setters
 * ignore such items. The constructor also gives the base adapter the property names used for
 * path-based lookups.
 */
using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Grids;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    public class DefaultTreeListBoxItemAdapter : TreeListBoxItemAdapter
    {
        public DefaultTreeListBoxItemAdapter()
        {
            // These names refer to properties on the bound item, while the overrides below read
            // the same properties directly from TreeNodeViewModel.
            ChildrenPath = "Children";
            IsEditingPath = "IsEditing";
            IsExpandedPath = "IsExpanded";
            IsLoadingPath = "IsLoading";
            IsSelectablePath = "IsSelectable";
            IsSelectedPath = "IsSelected";
        }

        public override IEnumerable GetChildren(TreeListBox ownerControl, object item)
        {
            if (item is TreeNodeViewModel node)
                return node.Children;
            // Null tells the control that an item which is not a tree node has no child
            // collection.
            return null;
        }

        public override bool GetIsDraggable(TreeListBox ownerControl, object item)
        {
            return item is TreeNodeViewModel node && node.IsDraggable;
        }

        public override bool GetIsEditable(TreeListBox ownerControl, object item)
        {
            return item is TreeNodeViewModel node && node.IsEditable;
        }

        public override bool GetIsEditing(TreeListBox ownerControl, object item)
        {
            return item is TreeNodeViewModel node && node.IsEditing;
        }

        public override bool GetIsExpanded(TreeListBox ownerControl, object item)
        {
            return item is TreeNodeViewModel node && node.IsExpanded;
        }

        public override bool GetIsLoading(TreeListBox ownerControl, object item)
        {
            return item is TreeNodeViewModel node && node.IsLoading;
        }

        public override bool GetIsSelectable(TreeListBox ownerControl, object item)
        {
            // Unlike the other flags, unknown items count as selectable, so a foreign item can
            // still be clicked and selected.
            return !(item is TreeNodeViewModel node) || node.IsSelectable;
        }

        public override bool GetIsSelected(TreeListBox ownerControl, object item)
        {
            return item is TreeNodeViewModel node && node.IsSelected;
        }

        public override string GetPath(TreeListBox ownerControl, object item)
        {
            // The path segment is the node's display name, so each segment of the tree path
            // matches what the user sees.
            if (item is TreeNodeViewModel node)
                return node.Name;
            return null;
        }

        public override string GetSearchText(TreeListBox ownerControl, object item)
        {
            // Type-ahead search matches against the same Name used for the path.
            if (item is TreeNodeViewModel node)
                return node.Name;
            return null;
        }

        public override void SetIsEditing(TreeListBox ownerControl, object item, bool value)
        {
            // The value is written back to the node, and any other item type leaves the call
            // without effect.
            if (item is TreeNodeViewModel node)
                node.IsEditing = value;
        }

        public override void SetIsExpanded(TreeListBox ownerControl, object item, bool value)
        {
            if (item is TreeNodeViewModel node)
                node.IsExpanded = value;
        }

        public override void SetIsSelected(TreeListBox ownerControl, object item, bool value)
        {
            if (item is TreeNodeViewModel node)
                node.IsSelected = value;
        }
    }
}
