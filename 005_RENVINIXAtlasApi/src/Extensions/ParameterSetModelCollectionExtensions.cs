/*
 * Adds parameter sets to a parameter set provider, looked up by identifier in the session
 * service's container controller whose SetNumber matches the given one. One overload takes
 * parameter set models and passes each model along; the other takes bare identifiers and passes no
 * model. With the default target index of -1, items are added in input order without reordering;
 * otherwise each added set is moved to the next index, so the input forms one continuous block.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Extensions;

public static class ParameterSetModelCollectionExtensions
{
    /// <summary>
    /// The target index is the index where the parameters will be inserted at, as a continuous block.
    /// If -1 (default), the parameters are added without being reordered.
    /// </summary>
    public static void AddParameters(this IEnumerable<ParameterSetModel> parameterSetModels, ISessionService sessionService, ICompositeSessionContainerController? compositeSessionContainerController, IParameterSetProvider parameterSetProvider, int targetIndex = -1)
    {
        if (compositeSessionContainerController is null)
        {
            return;
        }

        // The lookup is by SetNumber against the session service's list, not the passed controller
        // itself; no match adds nothing, just like a null controller.
        ICompositeSessionContainerController? compositeSessionContainerController2 = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.SetNumber == compositeSessionContainerController.SetNumber);
        if (compositeSessionContainerController2 is null)
        {
            return;
        }

        bool singleAdd = targetIndex == -1;

        foreach (ParameterSetModel parameterSetModel in parameterSetModels)
        {
            // If nothing matches, parameterSet is null and is still passed to AddParameterSet.
            IParameterSet? parameterSet = compositeSessionContainerController2.Parameters.FirstOrDefault(p => p.Identifier == parameterSetModel.Identifier);
            if (!singleAdd)
            {
                IParameterSetController result = parameterSetProvider.AddParameterSet(parameterSet, parameterSetModel, false);
                // Each result is moved to targetIndex, which then advances: with a target of 2 and
                // three models, they land at 2, 3 and 4 in input order.
                parameterSetProvider.ReorderParameters(result, targetIndex);
                targetIndex++;
            }
            else
            {
                parameterSetProvider.AddParameterSet(parameterSet, parameterSetModel, false);
            }

        }
    }

    public static void AddParameters(this IEnumerable<string> parameterIdentifiers, ISessionService sessionService, ICompositeSessionContainerController? compositeSessionContainerController, IParameterSetProvider parameterSetProvider, int targetIndex = -1)
    {
        if (compositeSessionContainerController is null)
        {
            return;
        }

        ICompositeSessionContainerController? compositeSessionContainerController2 = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.SetNumber == compositeSessionContainerController.SetNumber);
        if (compositeSessionContainerController2 is null)
        {
            return;
        }

        bool singleAdd = targetIndex == -1;

        foreach (string parameterIdentifier in parameterIdentifiers)
        {
            IParameterSet? parameterSet = compositeSessionContainerController2.Parameters.FirstOrDefault(p => p.Identifier == parameterIdentifier);
            if (!singleAdd)
            {
                // A bare identifier has no model, so null is passed in its place.
                IParameterSetController result = parameterSetProvider.AddParameterSet(parameterSet, null, false);
                parameterSetProvider.ReorderParameters(result, targetIndex);
                targetIndex++;
            }
            else
            {
                parameterSetProvider.AddParameterSet(parameterSet, null, false);
            }

        }
    }
}
