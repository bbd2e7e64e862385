/*
 * Mirrors a source model collection as view models. The base collection is seeded by passing each
 * source model through the factory. After that, the CollectionChanged handler replays adds,
 * removes and single-item moves on the dispatcher scheduler, so the mirror changes only when those
 * scheduled actions run. Dispose unsubscribes from the source. The finalizer only sets the
 * disposed flag.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using RENVINIX.Atlas.Api.Model;
using System.Reactive.Concurrency;

namespace RENVINIX.Atlas.Api.Presentation
{
    public sealed class NotifyingViewModelsCollection<TModel, TViewModel> : 
        NotifyingCollection<TViewModel>, IDisposable
    {
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly INotifyingCollection<TModel> source;
        private readonly Func<TModel, TViewModel> viewModelFactory;
        private bool disposed;

        public NotifyingViewModelsCollection(
            INotifyingCollection<TModel> source,
            IDispatcherSchedulerProvider schedulerProvider,
            Func<TModel, TViewModel> viewModelFactory) 
            : base(source.Select(viewModelFactory))
        {
            this.source = source;
            this.schedulerProvider = schedulerProvider;
            this.viewModelFactory = viewModelFactory;
            // The source holds this handler, so the source keeps this collection reachable until
            // Dispose removes the subscription.
            this.source.CollectionChanged += this.HandleSourceXAxisMappingsCollectionChanged;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A repeat call returns at once. Only the explicit Dispose path detaches from the source.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (disposed)
            {
                return;
            }

            this.disposed = true;
            
            if (isDisposing)
            {
                this.source.CollectionChanged -= this.HandleSourceXAxisMappingsCollectionChanged;
            }
        }

        private void HandleSourceXAxisMappingsCollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The lambda captures e, so its indices and items are read when the dispatcher
                    // runs the action, not when the event is raised.
                    this.schedulerProvider.Dispatcher.Schedule(
                        () =>
                        {
                            for (int i = 0; i < e.NewItems.Count; i++)
                            {
                                var model = (TModel)e.NewItems[i];
                                var viewModel = this.viewModelFactory(model);
                                // Offsetting by i keeps the new block contiguous. Adding two
                                // models at index 3 inserts view models at 3 and 4.
                                this.Insert(e.NewStartingIndex + i, viewModel);
                            }
                        });
                    break;
                
                case NotifyCollectionChangedAction.Remove:
                    this.schedulerProvider.Dispatcher.Schedule(
                        () =>
                        {
                            for (int i = 0; i < e.OldItems.Count; i++)
                            {
                                // Each removal shifts the later items down, so the same index is
                                // removed Count times. Removing 2 items from index 5 calls
                                // RemoveAt(5) twice.
                                this.RemoveAt(e.OldStartingIndex);
                            }
                        });
                    break;
                
                case NotifyCollectionChangedAction.Move:
                    this.schedulerProvider.Dispatcher.Schedule(
                        () =>
                        {
                            // Multi-item moves throw NotImplementedException, and they do so only
                            // when the scheduled action runs.
                            if (e.OldItems.Count == 1)
                            {
                                this.Move(e.OldStartingIndex, e.NewStartingIndex);
                            }
                            else
                            {
                                throw new NotImplementedException();
                            }
                        });
                    break;
                
                default:
                    // Replace and Reset throw immediately, inside the source's own event raise,
                    // and nothing is scheduled for them.
                    throw new NotImplementedException();
            }
        }

        ~NotifyingViewModelsCollection()
        {
            this.Dispose(false);
        }
    }
}
