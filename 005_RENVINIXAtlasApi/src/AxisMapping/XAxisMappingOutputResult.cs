namespace RENVINIX.Atlas.Api.AxisMapping
{
  /// <summary>
  /// A mapping output with the code saying whether it was made.
  /// </summary>
  public class XAxisMappingOutputResult
  {
    public XAxisMappingOutputResult(XAxisMappingOutputResultCode code, XAxisMappingOutput output)
    {
      Code = code;
      Output = output;
    }

    public XAxisMappingOutputResultCode Code { get; }
    public XAxisMappingOutput Output { get; }
  }
}
