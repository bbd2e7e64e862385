/*
 * Creates the function system's value objects: calculation mode info, constants, execution
 * strategy definitions, build and validation messages with their result containers, and output
 * parameter definitions.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionsFactory
    {
        /// <summary>
        /// With no arguments, this yields EachSamplePoint at frequency 0.
        /// </summary>
        ICalculationModeInfoDefinition CreateCalculationModeInfoDefinition(CalculationMode calculationMode = CalculationMode.EachSamplePoint, double frequency = 0);
        IConstantDefinition CreateConstantDefinition(string name, ConstantType type, string value, ConstantValueType valueType);
        IFunctionExecutionStrategyDefinition CreateExecuteOnEveryDataRequestDefinition();
        IFunctionExecutionStrategyDefinition CreateExecuteOnSessionEndDefinition();
        /// <summary>
        /// Errors and warnings both come back as IFunctionBuildError built from a message alone, so
        /// the choice of method is what sets them apart.
        /// </summary>
        IFunctionBuildError CreateFunctionBuildError(string message);
        IFunctionBuildResults CreateFunctionBuildResults();
        IFunctionBuildError CreateFunctionBuildWarning(string message);
        /// <summary>
        /// Only name is required; every other argument defaults to null, and value types such as
        /// bitShift are nullable for that reason.
        /// </summary>
        IFunctionOutputParameterDefinition CreateFunctionOutputParameterDefinition(string name, string applicationGroup = null, string description = null, short? bitShift = null, ByteOrderType? byteOrder = null, string conversionFunctionName = null, uint? dataBitMask = null, uint? errorBitMask = null, string format = null, string formatOverride = null, string maximumValue = null, string minimumValue = null, double? offsetValue = null, bool? showInBrowser = null, string units = null, double? warningMaximumValue = null, double? warningMinimumValue = null);
        IFunctionValidationError CreateFunctionValidationError(UInt32 errorId, string errorText);
        IFunctionValidationResults CreateFunctionValidationResults();
    }
}
