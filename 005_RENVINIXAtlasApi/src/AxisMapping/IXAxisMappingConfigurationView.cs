namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingConfigurationView
  {
    /// <summary>
    /// Changes the selection state of the view to either be selected or not selected, 
    /// this allows for an external application to apply the selection back into this state
    /// </summary>
    /// <param name="isSelected"></param>
    void ChangeSelectionState(bool isSelected);
  }
}
