using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    internal partial class LayoutHelper
    {
        private const double LayoutWidth = 1650;
        private const double LayoutHeight = 810;

        /// <summary>
        /// Fills the named layouts that DisplayCountToLayout returns and GetDisplayDocLayoutForLayout
        /// reads, plus the "DefaultWorkbook" layout of the workbook itself. A page layout holds one
        /// tool window per pane, each with a "[DisplaySerializationIdPlaceHolder]" that the import
        /// fills with a display identity, in the order the panes are listed (row by row). In a
        /// split, "Horizontal" puts the panes side by side and "Vertical" stacks them, as in
        /// CreateDynamicLayout. Names of the form CxR are C panes to a row and R rows; "t"/"b" give
        /// the panes of the top and bottom rows and "l"/"r" those of the left and right columns.
        /// </summary>
        private void InitializeLayouts()
        {
            layouts.Add("DefaultWorkbook", CreateWorkbookLayout());
            layouts.Add("0", CreatePageLayout(null));
            layouts.Add("single", CreatePageLayout(Pane()));
            layouts.Add("2h", CreatePageLayout(Split("Horizontal", Pane(), Pane())));
            layouts.Add("2v", CreatePageLayout(Split("Vertical", Pane(), Pane())));
            layouts.Add("1t2b", CreatePageLayout(Split("Vertical", Pane(), Row(2))));
            layouts.Add("2t1b", CreatePageLayout(Split("Vertical", Row(2), Pane())));
            layouts.Add("1l2r", CreatePageLayout(Split("Horizontal", Pane(), Column(2))));
            layouts.Add("2l1r", CreatePageLayout(Split("Horizontal", Column(2), Pane())));
            layouts.Add("3l2r", CreatePageLayout(Split("Horizontal", Column(3), Column(2))));
            layouts.Add("2l3r", CreatePageLayout(Split("Horizontal", Column(2), Column(3))));
            layouts.Add("2t3b", CreatePageLayout(Split("Vertical", Row(2), Row(3))));
            layouts.Add("3t2b", CreatePageLayout(Split("Vertical", Row(3), Row(2))));
            layouts.Add("4t3b", CreatePageLayout(Split("Vertical", Row(4), Row(3))));

            foreach (var grid in new[] { "2x2", "3x2", "4x2", "3x3", "5x2", "4x3", "5x3", "4x4", "5x4", "6x4", "5x5", "6x5" })
            {
                var columns = int.Parse(grid.Substring(0, 1), CultureInfo.InvariantCulture);
                var rows = int.Parse(grid.Substring(2, 1), CultureInfo.InvariantCulture);
                layouts.Add(grid, CreatePageLayout(Split("Vertical", Enumerable.Range(0, rows).Select(_ => Row(columns)).ToArray())));
            }
        }

        private static LayoutNode Pane() => new LayoutNode(null, null);

        private static LayoutNode Split(string orientation, params LayoutNode[] children) => new LayoutNode(orientation, children);

        private static LayoutNode Row(int count) => Split("Horizontal", Enumerable.Range(0, count).Select(_ => Pane()).ToArray());

        private static LayoutNode Column(int count) => Split("Vertical", Enumerable.Range(0, count).Select(_ => Pane()).ToArray());

        /// <summary>
        /// The workbook layout holds the active page as one document window whose serialization id
        /// is the "[PageSerializationIdPlaceHolder]" that the import fills with the first page's
        /// identity.
        /// </summary>
        private static string CreateWorkbookLayout()
        {
            var id = Guid.NewGuid().ToString();
            return @"<DockSiteLayout xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" SerializationFormat=""All"" Version='2'>"
                + "<AutoHideHost />"
                + "<Content xsi:type='Workspace'>"
                + "<Content xsi:type='TabbedMdiHost'>"
                + "<Content xsi:type='TabbedMdiContainer' SelectedWindowUniqueId='" + id + "'>"
                + "<UIElement xsi:type='DocumentWindowRef' UniqueId='" + id + "' />"
                + "</Content>"
                + "</Content>"
                + "</Content>"
                + "<DocumentWindows>"
                + "<DocumentWindow UniqueId='" + id + "' SerializationId='[PageSerializationIdPlaceHolder]' IsOpen='true' />"
                + "</DocumentWindows>"
                + "</DockSiteLayout>";
        }

        private static string CreatePageLayout(LayoutNode root)
        {
            var toolWindows = new List<Tuple<Guid, string>>();
            var content = new StringBuilder();
            if (root != null)
            {
                AppendNode(content, root, "Content", LayoutWidth, LayoutHeight, toolWindows);
            }

            var text = new StringBuilder();
            text.Append(@"<DockSiteLayout xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" SerializationFormat=""All"" Version='2'>");
            text.Append("<AutoHideHost />");
            text.Append(content);
            text.Append("<ToolWindows>");
            foreach (var toolWindow in toolWindows)
            {
                text.Append("<ToolWindow UniqueId='" + toolWindow.Item1 + "' " + toolWindow.Item2 + " IsOpen='true' SerializationId='[DisplaySerializationIdPlaceHolder]' State=\"Docked\" />");
            }

            text.Append("</ToolWindows>");
            text.Append("</DockSiteLayout>");
            return text.ToString();
        }

        private static void AppendNode(StringBuilder text, LayoutNode node, string elementName, double width, double height, List<Tuple<Guid, string>> toolWindows)
        {
            var sizes = Sizes(width, height);
            if (node.Children == null)
            {
                var id = Guid.NewGuid();
                toolWindows.Add(Tuple.Create(id, sizes));
                text.Append("<" + elementName + " xsi:type=\"ToolWindowContainer\" " + sizes + " SelectedWindowUniqueId=\"" + id + "\">");
                text.Append("<UIElement xsi:type=\"ToolWindowRef\" UniqueId=\"" + id + "\" />");
                text.Append("</" + elementName + ">");
                return;
            }

            var isHorizontal = node.Orientation == "Horizontal";
            var childWidth = isHorizontal ? Math.Floor(width / node.Children.Length) : width;
            var childHeight = isHorizontal ? height : Math.Floor(height / node.Children.Length);
            text.Append("<" + elementName + " xsi:type=\"SplitContainer\" " + sizes + " Orientation=\"" + node.Orientation + "\">");
            foreach (var child in node.Children)
            {
                AppendNode(text, child, "UIElement", childWidth, childHeight, toolWindows);
            }

            text.Append("</" + elementName + ">");
        }

        private static string Sizes(double width, double height)
        {
            var size = string.Format(CultureInfo.InvariantCulture, "{0},{1}", width, height);
            return "AutoHideSize=\"" + size + "\" DockedSize=\"" + size + "\" DocumentSize=\"" + size + "\" FloatingSize=\"" + size + "\" Size=\"" + size + "\"";
        }

        /// <summary>
        /// A pane (no orientation, no children) or a split of panes and splits.
        /// </summary>
        private sealed class LayoutNode
        {
            public LayoutNode(string orientation, LayoutNode[] children)
            {
                Orientation = orientation;
                Children = children;
            }

            public string Orientation { get; }

            public LayoutNode[] Children { get; }
        }
    }
}
