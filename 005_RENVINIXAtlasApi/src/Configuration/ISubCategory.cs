/*
 * A named subcategory, itself a category element, holding single and multi-instance settings that
 * can be added but not removed here.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface ISubCategory : ICategoryElement
  {
    IEnumerable<IMultiInstanceSetting> MultiInstanceSettings { get; }

    string Name { get; }

    IEnumerable<ISetting> Settings { get; }

    void AddMultiInstanceSetting(IMultiInstanceSetting setting);

    void AddSetting(ISetting setting);
  }
}
