/*
 * Creates parameter set providers.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Data
{
  public interface IParameterSetProviderFactory
  {
    IParameterSetProvider Create();
  }
}
