/*
 * Declares the base view model contract. It combines property-change notification and disposal
 * with a Guid instance identifier, a validity flag and an EntityBase model that can be replaced
 * through SetModel.
 */
using System;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface IViewModel : INotifyPropertyChanged, IDisposable
  {
    Guid InstanceIdentifier { get; }
    bool IsValid { get; }
    void NotifyPropertyChanged(string propertyName);
    void SetModel(EntityBase model);
    EntityBase Model { get; }
  }
}
