using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Displays;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// Represents a service responsible for allowing a specific parameter should have a default value
    /// given to local or global.
    /// </summary>
    public interface IParameterPropertyService
    {
        /// <summary>
        /// Properties here apply at a local or global level for each parameter.
        /// </summary>
        IClipboardService ClipboardService { get; }
        ICloneService CloneService { get; }

        /// <summary>
        /// Forces the named value of the parameter to its global setting.
        /// </summary>
        void ForceGlobalValue(IParameterController parameterController, string valueName);

        /// <summary>
        /// Gets the property level of the specified property of the parameter model.
        /// </summary>
        /// <param name="parameterModel">The parameter model.</param>
        /// <param name="propertyName">The name of the property to check.</param>
        /// <returns>The property level.</returns>
        PropertyLevel GetParameterPropertyLevel(ParameterModel parameterModel, string propertyName);

        /// <summary>
        /// Needs the value type as well as the name to make the value global.
        /// </summary>
        void MakeGlobalValue(IParameterController parameterController, Type valueType, string valueName);

        /// <summary>
        /// Clears a global value keyed by parameter identifier, not by an instance.
        /// </summary>
        void ClearGlobalValue(string identifier, string propertyName);

        /// <summary>
        /// Reports whether a global value exists for the parameter identifier and property.
        /// </summary>
        bool HasGlobalValue(string parameterIdentifier, string propertyName);

        void ClearLocalValue(ParameterModel parameterModel, Type valueType, string valueName);

        /// <summary>
        /// When notifyChange is true, the change is announced to listeners.
        /// </summary>
        void SetValue(ParameterModel parameterModel, string valueName, object value, bool notifyChange);

        void SetupParameterResetSubscriber();

        /// <summary>
        /// Brings the compared parameter models into line with the primary one for the named
        /// property.
        /// </summary>
        void SyncCompareToPrimary(string propertyName, Type propertyValueType, IList<ParameterModel> parameterModels, bool notifyChange);
    }
}
