/*
 * Declares a factory whose one generic method returns a group cache typed to whatever
 * parameter-identity type the caller chooses.
 */
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;


namespace RENVINIX.Atlas.Platform.Interfaces.Data.Parameters
{
    internal interface IParameterGroupCacheFactory
    {
        IParameterGroupCache<TParameter> Create<TParameter>() where TParameter : IParameterIdentity;
    }
}
