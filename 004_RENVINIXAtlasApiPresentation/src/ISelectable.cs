namespace RENVINIX.Atlas.Api.Presentation
{
    public interface ISelectable
    {
        /// <summary>
        /// Indicates whether the item is selected.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
