/*
 * Holds a fixed primary parameter set controller plus a growing list of linked controllers,
 * rejecting null links and ignoring ones already present.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    internal sealed class ParameterSetControllerLinkCollection : IParameterSetControllerLinkCollection
    {
        private readonly IList<IParameterSetController> linkedItems;

        public ParameterSetControllerLinkCollection(IParameterSetController primaryItem)
        {
            PrimaryItem = primaryItem;
            linkedItems = new List<IParameterSetController>();
        }

        /// <summary>
        /// Exposes the live list rather than a copy, so callers see later additions.
        /// </summary>
        public IEnumerable<IParameterSetController> LinkedItems => linkedItems;

        /// <summary>
        /// Set only by the constructor, which accepts null without checking.
        /// </summary>
        public IParameterSetController PrimaryItem { get; private set; }

        public void AddLinkedItem(IParameterSetController parameterSetController)
        {
            if (parameterSetController == null)
            {
                throw new ArgumentNullException(nameof(parameterSetController), "Cannot add a NULL ParameterSetController as a linked item.");
            }

            // Whether a controller is already present is judged by the list's Contains; the
            // primary item is not compared.
            if (linkedItems.Contains(parameterSetController))
            {
                return;
            }

            linkedItems.Add(parameterSetController);
        }
    }
}
