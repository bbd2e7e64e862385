using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties
{
    /// <summary>
    /// Shows the parameter properties tool window for the selected or given parameters.
    /// </summary>
    internal interface IParameterPropertiesViewController : IDisposable
    {
        void ShowParameterProperties(PropertyLevel propertyLevel, string viewName);
        void ShowParameterProperties(IList<IParameter> parameters, PropertyLevel propertyLevel, string viewName);
        void ShowParameterProperties(IList<IParameterController> parametersControllers, PropertyLevel propertyLevel, string viewName);
    }
}
