/*
 * Tells whether a request's parameter set holds a controller with the same instance identifier as
 * the given controller.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal static class RequestExtensions
    {
        public static bool ContainsMatchingParameter(this IRequest request, IParameterController parameterController)
        {
            // A request with no parameter set, or an empty controller list, matches nothing.
            if (request.ParameterSet == null)
            {
                return false;
            }

            IReadOnlyList<IParameterController> parameterControllers =
                request.ParameterSet.ParameterControllers;

            foreach (var controller in parameterControllers)
            {
                // Compares identifiers, not object references, so a different controller object
                // for the same instance still counts as a match.
                if (controller.InstanceIdentifier == parameterController.InstanceIdentifier)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
