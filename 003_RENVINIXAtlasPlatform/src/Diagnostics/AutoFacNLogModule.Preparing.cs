using System.Linq;
using Autofac;
using Autofac.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
    internal partial class AutoFacNLogModule
    {
        /// <summary>
        /// A constructor parameter of type ILogger gets a logger named after the class being
        /// built. A logger resolved on its own, with no class name given, is named after its own
        /// type.
        /// </summary>
        private static void OnComponentPreparing(object sender, PreparingEventArgs e)
        {
            var limitType = e.Component.Activator.LimitType;

            e.Parameters = e.Parameters.Union(new Parameter[]
            {
                new ResolvedParameter(
                    (p, i) => p.ParameterType == typeof(ILogger),
                    (p, i) => i.Resolve<ILogger>(new NamedParameter("className", limitType.FullName)))
            });

            if (limitType == typeof(Logger))
            {
                e.Parameters = e.Parameters.Union(new Parameter[] { new NamedParameter("className", limitType.FullName) });
            }
        }
    }
}
