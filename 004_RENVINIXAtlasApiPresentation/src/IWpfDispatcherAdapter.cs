/*
 * Runs an action or function through a dispatcher, returning a task for its completion or result.
 */
using System;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IWpfDispatcherAdapter
    {
        Task<T> DispatchAsync<T>(Func<T> func);

        Task DispatchAsync(Action action);
    }
}
