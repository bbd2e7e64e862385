// Stands in for the ActiproSoftware.Windows.Controls.Grids namespace (WPF control suite, tree list part): plain stand-in.
using System.Collections;
using System.Reflection;

namespace ActiproSoftware.Windows.Controls.Grids
{
    /// <summary>
    /// Tells a tree list box how to read and write the tree state of its items. The base reads the
    /// properties named by the *Path properties on each item; subclasses can override any getter
    /// or setter. The tree list box also watches those property names for change notification.
    /// </summary>
    public class TreeListBoxItemAdapter
    {
        public string ChildrenPath { get; set; }

        public string IsDraggablePath { get; set; }

        public string IsEditablePath { get; set; }

        public string IsEditingPath { get; set; }

        public string IsExpandedPath { get; set; }

        public string IsLoadingPath { get; set; }

        public string IsSelectablePath { get; set; }

        public string IsSelectedPath { get; set; }

        public string PathPath { get; set; }

        public string SearchTextPath { get; set; }

        public virtual IEnumerable GetChildren(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.ChildrenPath) as IEnumerable;
        }

        public virtual bool GetIsDraggable(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.IsDraggablePath) as bool? ?? false;
        }

        public virtual bool GetIsEditable(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.IsEditablePath) as bool? ?? false;
        }

        public virtual bool GetIsEditing(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.IsEditingPath) as bool? ?? false;
        }

        public virtual bool GetIsExpanded(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.IsExpandedPath) as bool? ?? false;
        }

        public virtual bool GetIsLoading(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.IsLoadingPath) as bool? ?? false;
        }

        public virtual bool GetIsSelectable(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.IsSelectablePath) as bool? ?? true;
        }

        public virtual bool GetIsSelected(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.IsSelectedPath) as bool? ?? false;
        }

        public virtual string GetPath(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.PathPath)?.ToString() ?? item?.ToString();
        }

        public virtual string GetSearchText(TreeListBox ownerControl, object item)
        {
            return GetValue(item, this.SearchTextPath)?.ToString() ?? item?.ToString();
        }

        public virtual void SetIsEditing(TreeListBox ownerControl, object item, bool value)
        {
            SetValue(item, this.IsEditingPath, value);
        }

        public virtual void SetIsExpanded(TreeListBox ownerControl, object item, bool value)
        {
            SetValue(item, this.IsExpandedPath, value);
        }

        public virtual void SetIsSelected(TreeListBox ownerControl, object item, bool value)
        {
            SetValue(item, this.IsSelectedPath, value);
        }

        private static PropertyInfo FindProperty(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            return item.GetType().GetProperty(path, BindingFlags.Instance | BindingFlags.Public);
        }

        private static object GetValue(object item, string path)
        {
            var property = FindProperty(item, path);
            return property != null && property.CanRead ? property.GetValue(item) : null;
        }

        private static void SetValue(object item, string path, object value)
        {
            var property = FindProperty(item, path);
            if (property != null && property.CanWrite)
            {
                property.SetValue(item, value);
            }
        }
    }
}
