/*
 * Registers view and view model types per data source type id, then creates views by id.
 */
using System;

using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDataSourcePresenterService
    {
        void Register<TView, TViewModel>(Guid dataSourceTypeId);
        IView Create(Guid dataSourceTypeId);
    }
}
