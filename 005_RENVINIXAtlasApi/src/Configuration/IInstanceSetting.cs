/*
 * A named instance of details; details can only be added here.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IInstanceSetting
  {
    IEnumerable<IDetail> Details { get; }

    string Name { get; }

    void AddDetail(IDetail detail);
  }
}
