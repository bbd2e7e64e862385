using System;
using System.Reflection;
using Autofac;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Supplies a value to the constructor parameter of type <typeparamref name="T"/> when a
    /// component is resolved.
    /// </summary>
    public class Parameter<T> : Autofac.Core.Parameter
    {
        private readonly T value;

        public Parameter(T value)
        {
            this.value = value;
        }

        public override bool CanSupplyValue(ParameterInfo pi, IComponentContext context, out Func<object> valueProvider)
        {
            if (pi.ParameterType == typeof(T))
            {
                valueProvider = () => this.value;
                return true;
            }

            valueProvider = null;
            return false;
        }
    }
}
