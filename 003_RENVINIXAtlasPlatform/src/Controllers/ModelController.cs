/*
 * Builds model objects: deep copies of entities, new displays attached to a page, and parameter
 * models that refer to the real parameter behind any alias. Each method stands alone; they share
 * no state and need no call order.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Aliasing;
using Newtonsoft.Json;

namespace RENVINIX.Atlas.Platform.Controllers
{
  internal class ModelController : IModelController
  {

    ////////////////////////////////////////////////////////////////////
    // IModelController Implementation
    ////////////////////////////////////////////////////////////////////

    #region IModelController Members

    public T Clone<T>(T model)
      where T : EntityBase
    {
      if (this == null)
        return null;

      // Auto writes type names only where the runtime type differs from the declared one, so
      // derived members come back as their own types after the round trip.
      var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

      // The copy is a JSON round trip, so only members the serializer writes and reads are carried
      // over.
      string s = JsonConvert.SerializeObject(model, settings);
      return JsonConvert.DeserializeObject<T>(s, settings);
    }

    public Display CreateDisplay(string pageIdentity, string displayType)
    {
      // With a null or empty displayType the identity becomes "Display" plus 32 hex digits.
      // Otherwise the type name leads it, and DisplayType keeps the raw value.
      var identity = string.IsNullOrEmpty(displayType) ? "Display" : displayType;
      var display = new Display
      {
        Identity = identity + System.Guid.NewGuid().ToString("N"),
        ParentIdentity = pageIdentity,
        DisplayType = displayType,
      };
      ((DisplayContainer)display).IsSelected = true;
      display.AddProperty(new ModelProperty("IsNew", true));
      return display;
    }

    public ParameterModel CreateParameterModel(IParameter parameter)
    {
      // An aliased parameter is modelled by its underlying identifier, name and application, not
      // by its alias values.
      if (parameter is AliasedParameter)
      {
        var aliasedParam = (AliasedParameter)parameter;
        return new ParameterModel(aliasedParam.UnderlyingIdentifier, aliasedParam.UnderlyingName, aliasedParam.UnderlyingApplicationName);
      }
      else
        return new ParameterModel(parameter.Identifier, parameter.Name, parameter.ApplicationName);
    }

    #endregion

  }
}
