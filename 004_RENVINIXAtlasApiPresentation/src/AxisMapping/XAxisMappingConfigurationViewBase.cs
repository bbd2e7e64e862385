using System.Windows.Controls;

using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Api.Presentation.AxisMapping
{
    /// <summary>
    /// Base class for XAxisMapping configuration views
    /// </summary>
    public abstract class XAxisMappingConfigurationViewBase : UserControl, IXAxisMappingConfigurationView
    {
        /// <summary>
        /// Does nothing by default, so views that do not react to selection need not override it.
        /// </summary>
        public virtual void ChangeSelectionState(bool isSelected)
        {
        }
    }
}
