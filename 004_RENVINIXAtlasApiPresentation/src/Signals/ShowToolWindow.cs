using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation.Views;
using System;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Indicates that the specified tool windows should now be shown
    /// </summary>
    public sealed class ShowToolWindow : SignalBase<ToolWindowDetails>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowToolWindow"/> class.
        /// </summary>
        /// <param name="data"></param>
        public ShowToolWindow(ToolWindowDetails data) : base(data)
        {
        }
    }

    /// <summary>
    /// Represents tool window details
    /// </summary>
    public class ToolWindowDetails : SignalBase
    {
        public ToolWindowDetails(Guid pluginIdentifier, IView view, string viewTypeName, string defaultTitle)
        {
            // The plugin identifier, view and names are stored as given, without null checks.
            this.PluginIdentifier = pluginIdentifier;
            this.View = view;
            this.ViewTypeName = viewTypeName;
            this.DefaultTitle = defaultTitle;

            // These defaults can only be set here, since the setters are private. Every tool
            // window described by these details starts at width 320, docked right.
            this.DefaultWidth = 320;
            this.DefaultDockPosition = Position.Right;
        }

        #region Properties

        /// <summary>
        /// Gets the default dock position.
        /// </summary>
        /// <value>
        /// The default dock position.
        /// </value>
        public Position DefaultDockPosition { get; private set; }
        /// <summary>
        /// Gets the default title.
        /// </summary>
        /// <value>
        /// The default title.
        /// </value>
        public string DefaultTitle { get; private set; }
        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>
        /// The default width.
        /// </value>
        public int DefaultWidth { get; private set; }
        /// <summary>
        /// Gets the plugin identifier.
        /// </summary>
        /// <value>
        /// The plugin identifier.
        /// </value>
        public Guid PluginIdentifier { get; private set; }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>
        /// The view.
        /// </value>
        public IView View { get; private set; }
        /// <summary>
        /// Gets the name of the view type.
        /// </summary>
        /// <value>
        /// The name of the view type.
        /// </value>
        public string ViewTypeName { get; private set; }

        #endregion  
    }
}
