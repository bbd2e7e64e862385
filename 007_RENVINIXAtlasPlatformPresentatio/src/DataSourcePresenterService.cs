using System;
using System.Collections.Concurrent;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    /// <summary>
    ///     Service stores mapping of data source kinds to Views/ViewModels.  In this way this persenter service can resolve a
    ///     view model into an actual view.
    /// </summary>
    internal class DataSourcePresenterService : IDataSourcePresenterService
    {
        private readonly Autofac.IComponentContext componentContext;
        private readonly ILogger logger;
        private readonly ConcurrentDictionary<Guid, IDataSourceSummaryRegistration> dataSourceSummaryRegistrations = new ConcurrentDictionary<Guid, IDataSourceSummaryRegistration>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="DataSourcePresenterService" /> class.
        /// </summary>
        /// <param name="componentContext">The component context.</param>
        /// <param name="logger">The logger.</param>
        public DataSourcePresenterService(IComponentContext componentContext, ILogger logger)
        {
            this.componentContext = componentContext;
            this.logger = logger;
        }

        /// <summary>
        ///     Creates the specified data source summary.
        /// </summary>
        /// <param name="dataSourceTypeId">The data source summary.</param>
        /// <returns></returns>
        public IView Create(Guid dataSourceTypeId)
        {
            IView result = null;

            // An unknown type id is logged and yields null rather than throwing, so callers must
            // check the result.
            if (!dataSourceSummaryRegistrations.TryGetValue(dataSourceTypeId, out var registration))
            {
                logger.Warning("Failed to create data source summary view for type: {0}.  Could not find registration.", dataSourceTypeId);
            }
            else
            {
                //  create view
                result = (IView)componentContext.Resolve(registration.ViewType);
                //  create view model and set to view's data context
                var viewModel = componentContext.Resolve(registration.ViewModelType);
                // The view model is attached after the view is resolved; its type comes from the
                // registration, not from the view.
                result.DataContext = viewModel;
            }

            return result;
        }

        /// <summary>
        ///     Registers in Autofac context the specified IDataSourceSummaryView
        /// </summary>
        /// <param name="dataSourceTypeId">The data source type identifier.</param>
        /// <exception cref="System.InvalidOperationException">Failed to add recorder registration with id: 123 The recorder has been already registered.</exception>
        public void Register<TView, TViewModel>(Guid dataSourceTypeId)
        {
            var registration = new DataSourceSummaryRegistration(dataSourceTypeId, typeof(TView), typeof(TViewModel));
            if (!dataSourceSummaryRegistrations.TryAdd(registration.DataSourceTypeId, registration))
            {
                throw new InvalidOperationException(string.Format("Failed to add recorder registration with id: {0}. The recorder has been already registered.", dataSourceTypeId));
            }
        }
    }
}
