/*
 * Pairs a data source type identifier with its summary view model and view types.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDataSourceSummaryRegistration
    {
        Guid DataSourceTypeId { get; }

        Type ViewModelType { get; }

        Type ViewType { get; }
    }
}
