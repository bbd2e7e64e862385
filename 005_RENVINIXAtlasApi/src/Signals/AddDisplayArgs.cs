namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal.
    /// </summary>
    public sealed class AddDisplayArgs
    {
        /// <summary>
        /// Instantiates a new <see cref="AddDisplayArgs"/>.
        /// </summary>
        /// <param name="displayTypeName">The name of the type of <see cref="Model.Display"/> object to create.</param>
        /// <param name="targetPageIdentity">The identity of the page the new display shall be added to (default = current page).</param>
        public AddDisplayArgs(string displayTypeName, string targetPageIdentity = "")
        {
            // Not checked for null or empty; receivers resolve the name to a display type
            // themselves.
            this.DisplayTypeName = displayTypeName;
            // An empty string, the default, means the display goes on the current page rather than
            // a named one.
            this.TargetPageIdentity = targetPageIdentity;
        }
        
        /// <summary>
        /// The name of the type of <see cref="Model.Display"/> object to create.
        /// </summary>
        public string DisplayTypeName { get; }
        
        /// <summary>
        /// The identity of the page the new display shall be added to (default = current page).
        /// </summary>
        public string TargetPageIdentity { get; }
    }
}
