/*
 * Links a data source type id to the view and view-model types that show its summary; the
 * constructor stores them unchecked, and all three stay settable.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public class DataSourceSummaryRegistration : IDataSourceSummaryRegistration
    {
        public DataSourceSummaryRegistration(Guid dataSourceTypeId, Type viewType, Type viewModelType)
        {
            DataSourceTypeId = dataSourceTypeId;
            ViewType = viewType;
            ViewModelType = viewModelType;
        }
        public Guid DataSourceTypeId { get; set; }
        public Type ViewModelType { get; set; }
        public Type ViewType { get; set; }
    }
}
