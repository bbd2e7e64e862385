using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;


namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Signaling mechanism for  when a property on a parameter controller changes.
    /// </summary>
    public class ParameterPropertyChanged : SignalBase<PropertyChangedDetails>
    {
        /// <summary>
        /// The identifier is the parameter identifier. The propertyName is the name of the parameter property that changed.
        /// </summary>
        public ParameterPropertyChanged(string identifier, string propertyName) : base(new PropertyChangedDetails(identifier, propertyName))
        {
        }
    }
}
