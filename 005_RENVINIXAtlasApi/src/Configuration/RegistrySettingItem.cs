namespace RENVINIX.Atlas.Api.Configuration
{
  /// <summary>
  /// One setting read from the legacy settings store.
  /// </summary>
  public class RegistrySettingItem
  {
    public RegistrySettingItem(string name, object value)
    {
      Name = name;
      Value = value;
    }

    public string Name { get; }

    public object Value { get; }
  }
}
