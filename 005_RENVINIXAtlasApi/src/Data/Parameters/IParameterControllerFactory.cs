/*
 * Builds a parameter controller from a parameter, its parent scope, a model controller, a default
 * color, a workbook, a parameter model and a parameter set controller.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterControllerFactory
    {
        IParameterController Create(IParameter parameter, IScopeIdentity parentScopeIdentity, IModelController modelController, AtlasColor defaultColor, Model.Workbook workbook, ParameterModel parameterModel, IParameterSetController parameterSetController);
    }
}
