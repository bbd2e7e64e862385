/*
 * Creates platform function objects: calculation-mode info, constants, execution strategies, build
 * errors and warnings, build and validation results, validation errors and output parameter
 * definitions. Most methods pass their arguments straight to a constructor. Errors and warnings
 * differ only in the boolean given to FunctionBuildError. An output parameter definition starts
 * with a name and application group, and then only the optional arguments that were supplied
 * overwrite its defaults. The injected function constants provide the application group when the
 * caller gives none.
 */
namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using RENVINIX.Atlas.Api.Data.Functions;
    using RENVINIX.Atlas.Api.Extensions;

    /// <summary>
    /// Factory for function related items such as <see cref="ConstantDefinition"/> and <see cref="FunctionOutputParameterDefinition"/>.
    /// </summary>
    internal sealed class FunctionsFactory : IFunctionsFactory
    {
        /// <summary>
        /// Read only in CreateFunctionOutputParameterDefinition, for the fallback application
        /// group.
        /// </summary>
        private readonly IFunctionConstants functionConstants;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionsFactory"/> class.
        /// </summary>
        /// <param name="functionConstants">Provides the default application group for output parameters.</param>
        public FunctionsFactory(IFunctionConstants functionConstants)
        {
            this.functionConstants = functionConstants;
        }

        /// <inheritdoc/>
        public ICalculationModeInfoDefinition CreateCalculationModeInfoDefinition( CalculationMode calculationMode, double frequency )
        {
            return new CalculationModeInfoDefinition( calculationMode, frequency );
        }

        /// <inheritdoc/>
        public IConstantDefinition CreateConstantDefinition( string name, ConstantType type, string value, ConstantValueType valueType )
        {
            return new ConstantDefinition(name, type, value, valueType);
        }

        /// <inheritdoc/>
        public IFunctionExecutionStrategyDefinition CreateExecuteOnEveryDataRequestDefinition()
        {
            return new ExecuteOnEveryDataRequestDefinition();
        }

        /// <inheritdoc/>
        public IFunctionExecutionStrategyDefinition CreateExecuteOnSessionEndDefinition()
        {
            return new ExecuteOnSessionEndDefinition();
        }

        /// <inheritdoc/>
        public IFunctionBuildError CreateFunctionBuildError(string message)
        {
            // The second argument is false here and true in CreateFunctionBuildWarning; that flag
            // is the only difference between the two methods.
            return new FunctionBuildError(message, false);
        }

        /// <inheritdoc/>
        public IFunctionBuildResults CreateFunctionBuildResults()
        {
            return new FunctionBuildResults();
        }

        /// <inheritdoc/>
        public IFunctionBuildError CreateFunctionBuildWarning(string message)
        {
            return new FunctionBuildError(message, true);
        }

        /// <inheritdoc/>
        public IFunctionOutputParameterDefinition CreateFunctionOutputParameterDefinition( string name,
                                                                                           string applicationGroup = null,
                                                                                           string description = null,
                                                                                           short? bitShift = null,
                                                                                           ByteOrderType? byteOrder = null,
                                                                                           string conversionFunctionName = null,
                                                                                           uint? dataBitMask = null,
                                                                                           uint? errorBitMask = null,
                                                                                           string format = null,
                                                                                           string formatOverride = null,
                                                                                           string maximumValue = null,
                                                                                           string minimumValue = null,
                                                                                           double? offsetValue = null,
                                                                                           bool? showInBrowser = null,
                                                                                           string units = null,
                                                                                           double? warningMaximumValue = null,
                                                                                           double? warningMinimumValue = null )
        {

            // Null, empty or whitespace-only groups such as "  " fall back to
            // FunctionsApplication. The other string arguments are checked only for null.
            if (string.IsNullOrWhiteSpace( applicationGroup ))
            {
                applicationGroup = this.functionConstants.FunctionsApplication;
            }

            FunctionOutputParameterDefinition functionOutputParameterDefinition =
                new FunctionOutputParameterDefinition()
                {
                    Name = name,
                    ApplicationName = applicationGroup
                };

            // A null description keeps the definition's default, while an empty string is still
            // assigned.
            if( description != null )
            {
                functionOutputParameterDefinition.Description = description;
            }

            // Nullable value arguments are tested with HasValue, so an explicit 0 sets 0 rather
            // than keeping the default.
            if( bitShift.HasValue )
            {
                functionOutputParameterDefinition.BitShift = bitShift.Value;
            }

            if( byteOrder.HasValue )
            {
                functionOutputParameterDefinition.ByteOrder = byteOrder.Value;
            }

            if( conversionFunctionName != null )
            {
                functionOutputParameterDefinition.ConversionFunctionName = conversionFunctionName;
            }

            if( dataBitMask.HasValue )
            {
                functionOutputParameterDefinition.DataBitMask = dataBitMask.Value;
            }

            if( errorBitMask.HasValue )
            {
                functionOutputParameterDefinition.ErrorBitMask = errorBitMask.Value;
            }

            if( format != null )
            {
                functionOutputParameterDefinition.Format = format;
            }

            if( formatOverride != null )
            {
                functionOutputParameterDefinition.FormatOverride = formatOverride;
            }

            // Display limits are passed as strings and copied unparsed.
            if( maximumValue != null )
            {
                functionOutputParameterDefinition.MaximumValue = maximumValue;
            }

            if( minimumValue != null )
            {
                functionOutputParameterDefinition.MinimumValue = minimumValue;
            }

            if( offsetValue.HasValue )
            {
                functionOutputParameterDefinition.OffsetValue = offsetValue.Value;
            }

            // ShowInBrowser is the only optional setting that is always assigned: null becomes
            // true, and only an explicit false hides the parameter.
            functionOutputParameterDefinition.ShowInBrowser = showInBrowser.GetValueOrDefault(true);

            if( units != null )
            {
                functionOutputParameterDefinition.Units = units;
            }

            // Warning limits are doubles, unlike the string display limits above.
            if( warningMaximumValue.HasValue )
            {
                functionOutputParameterDefinition.WarningMaximumValue = warningMaximumValue.Value;
            }

            if( warningMinimumValue.HasValue )
            {
                functionOutputParameterDefinition.WarningMinimumValue = warningMinimumValue.Value;
            }

            return functionOutputParameterDefinition;
        }

        /// <inheritdoc/>
        public IFunctionValidationError CreateFunctionValidationError( uint errorId, string errorText )
        {
            // This constructor builds the SqlRace validation error internally and wraps it.
            return new FunctionValidationError( errorId, errorText );
        }

        /// <inheritdoc/>
        public IFunctionValidationResults CreateFunctionValidationResults()
        {
            // The new results start with an empty Errors list and a null BuildResults.
            return new FunctionValidationResults();
        }
    }
}
