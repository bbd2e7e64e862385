/*
 * Returns all error definitions as lists grouped under string keys, with ErrorDefinitionsChanged
 * as its change notification.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Errors.Interfaces
{
    public interface IErrorDefinitionProvider : IDefinitionProvider
    {
        event EventHandler ErrorDefinitionsChanged;

        IDictionary<string, IList<IErrorDefinition>> GetAllErrorDefinitions();
    }
}
