/*
 * Wraps a virtual parameter adapter and stores its expression as a define statement named by
 * Identifier; for example, the body a + b becomes define <Identifier> () { return (a + b) }.
 */
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Parameters;

internal class VirtualParameter : Parameter, IVirtualParameter
{
  private string definition;

  public VirtualParameter(IVirtualParameterAdapter parameterAdapter) : base(parameterAdapter)
  {
    var adapter = parameterAdapter;
    if (adapter != null)
    {
      Definition = adapter.Definition;
    }
  }

  public string Definition
  {
    get => definition;
    private set => definition = $"define {Identifier} () {{ return ({value}) }}";
  }
}
