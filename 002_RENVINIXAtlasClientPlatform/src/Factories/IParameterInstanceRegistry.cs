using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Client.Platform.Parameters;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Factories
{
    /// <summary>
    /// Methods for getting and setting parameters
    /// </summary>
    internal interface IParameterInstanceRegistry
    {
        /// <summary>
        /// Add a parameter
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="parameter"></param>
        void AddParameter(IParameterController controller, IDisplayParameter parameter);

        /// <summary>
        /// Add a parameter container
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="parameter"></param>
        void AddParameterContainer(IParameterSetController controller, IDisplayParameterContainer parameter);

        /// <summary>
        /// Get a parameter by controller
        /// </summary>
        /// <param name="parameterController"></param>
        /// <returns></returns>
        IDisplayParameter GetParameter(IParameterController parameterController);

        /// <summary>
        /// Get a parameter container by controller
        /// </summary>
        /// <param name="parameterSetController"></param>
        /// <returns></returns>
        IDisplayParameterContainer GetParameterContainer(IParameterSetController parameterSetController);

        /// <summary>
        /// Get the parameter containers by the set of controllers
        /// </summary>
        /// <param name="parameterSetControllers"></param>
        /// <returns></returns>
        IReadOnlyList<IDisplayParameterContainer> GetParameterContainers(IEnumerable<IParameterSetController> parameterSetControllers);

        /// <summary>
        /// Get the parameters
        /// </summary>
        /// <param name="parameterControllers"></param>
        /// <returns></returns>
        IReadOnlyList<IDisplayParameter> GetParameters(IEnumerable<IParameterController> parameterControllers);
    }
}
