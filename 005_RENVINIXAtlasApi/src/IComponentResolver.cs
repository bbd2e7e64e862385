using System;
using Autofac.Core;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Resolves components from the program's container.
    /// </summary>
    public interface IComponentResolver
    {
        T Resolve<T>(params Parameter[] parameters);

        object Resolve(Type type, params Parameter[] parameters);
    }
}
