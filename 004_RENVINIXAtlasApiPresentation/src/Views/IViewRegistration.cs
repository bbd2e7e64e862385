/*
 * Declares a registration that pairs a view name with a view type and a view model type.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Views
{
  public interface IViewRegistration
  {
    Type ViewModelType { get; set; }
    string ViewName { get; set; }
    Type ViewType { get; set; }
  }
}
