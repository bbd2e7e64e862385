using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Creates and copies workbook model entities.
    /// </summary>
    public interface IModelController
    {
        T Clone<T>(T model) where T : EntityBase;

        Display CreateDisplay(string pageIdentity, string displayType);

        ParameterModel CreateParameterModel(IParameter parameter);
    }
}
