/*
 * A named configuration category holding subcategories that can be added and removed.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface ICategory
  {
    string Name { get; }

    IEnumerable<ISubCategory> SubCategories { get; }

    void AddSubCategory(ISubCategory subCategory);

    void RemoveSubCategory(ISubCategory subCategory);
  }
}
