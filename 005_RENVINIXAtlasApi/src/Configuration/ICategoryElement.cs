namespace RENVINIX.Atlas.Api.Configuration
{
  /// <summary>
  /// A named entry of the configuration tree: a category or a subcategory.
  /// </summary>
  public interface ICategoryElement
  {
    string Name { get; }
  }
}
