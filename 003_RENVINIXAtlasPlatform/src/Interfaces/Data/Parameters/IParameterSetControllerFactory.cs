/*
 * Declares a factory that builds a parameter set controller from identity, naming, parent scope,
 * color provider and default color settings.
 */
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Parameters
{
    internal interface IParameterSetControllerFactory
    {
        /// <summary>
        /// Only the model, browser visibility and color requirement are optional; when omitted they
        /// default to null, true and true.
        /// </summary>
        IParameterSetController Create(string identifier, string name, string applicationName, IScopeIdentity parentScopeIdentity, IParameterColorProvider parameterColorProvider, AtlasColor defaultColor, ParameterSetModel parameterSetModel = null, bool showInBrowser = true, bool requiresColor = true);
    }
}
