/*
 * Holds a primary parameter set controller with linked ones, which can be added but not removed
 * here.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterSetControllerLinkCollection
    {
        IEnumerable<IParameterSetController> LinkedItems { get; }

        IParameterSetController PrimaryItem { get; }

        void AddLinkedItem(IParameterSetController parameterSetController);
    }
}
