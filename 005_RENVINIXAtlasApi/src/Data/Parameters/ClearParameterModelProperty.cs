using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;


namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Event args for clearing a parameter model property across all composite sessions.
    /// </summary>
    public class ClearParameterModelProperty : SignalBase<PropertyChangedDetails>
    {
        /// <summary>
        /// Initializes the signal with the parameter identifier and the name of the property to clear.
        /// </summary>
        public ClearParameterModelProperty(string identifier, string propertyName) : base(new PropertyChangedDetails(identifier, propertyName))
        {
        }
    }
}
