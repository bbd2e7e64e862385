// Stands in for the outside library Autofac.Extras.AggregateService (the generated aggregate):
// working replacement.
namespace Autofac.Extras.AggregateService
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Autofac.Core;

    /// <summary>
    /// The aggregate's implementation: a property getter resolves the property's type; a method
    /// resolves its return type, with its arguments passed as typed parameters.
    /// </summary>
    public class AggregateServiceProxy : DispatchProxy
    {
        private IComponentContext context;

        internal static TInterface Create<TInterface>(IComponentContext context)
            where TInterface : class
        {
            var proxy = Create<TInterface, AggregateServiceProxy>();
            ((AggregateServiceProxy)(object)proxy).context = context;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.ReturnType == typeof(void))
            {
                throw new InvalidOperationException($"The aggregate service member {targetMethod.Name} returns nothing, so there is nothing to resolve.");
            }

            if (args == null || args.Length == 0)
            {
                return this.context.Resolve(targetMethod.ReturnType);
            }

            var parameters = targetMethod.GetParameters()
                                         .Select((parameter, index) => (Parameter)new TypedParameter(parameter.ParameterType, args[index]))
                                         .ToArray();
            return this.context.Resolve(targetMethod.ReturnType, parameters);
        }
    }
}
