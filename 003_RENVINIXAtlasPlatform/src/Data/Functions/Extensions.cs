/*
 * Converts between the API's function types and the SqlRace library's types in both directions.
 * The ToDto overloads translate enum values member by member and throw InvalidOperationException
 * for any value outside the listed members. Two further ToDto overloads copy build results and
 * validation results into new result objects. The ToWrapper overloads wrap a library object in the
 * matching class of this namespace, and the interface-typed overloads pick the concrete overload
 * by testing the runtime type. The ToInternal overloads go the other way: each hands the wrapper
 * to a generic ToInternal, with the API interface, the wrapper class and the library type as type
 * arguments.
 */
using System;
using RENVINIX.Atlas.Api.Data.Functions;
using sqlRaceFunctionsInterfaces = MESL.SqlRace.Functions;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
    internal static class Extensions
    {
        /// <summary>
        /// Maps only Unknown and BigEndian. Any other value reaches the default and throws,
        /// including an integer cast to the enum that names no member. A member added to either
        /// enum therefore needs a case here and in the reverse overload below.
        /// </summary>
        public static MESL.SqlRace.Enumerators.ByteOrderType ToDto(this RENVINIX.Atlas.Api.Data.Functions.ByteOrderType byteOrder)
        {
            switch (byteOrder)
            {
                case ByteOrderType.Unknown:
                    return MESL.SqlRace.Enumerators.ByteOrderType.Unknown;
                case ByteOrderType.BigEndian:
                    return MESL.SqlRace.Enumerators.ByteOrderType.BigEndian;
                default:
                    throw new InvalidOperationException("Unknown byte order enum");
            }
        }

        /// <summary>
        /// Reverse of the overload above; the receiver's enum type alone decides which ToDto runs.
        /// BigEndian from the library comes back as the API's BigEndian, so a round trip returns
        /// the starting value.
        /// </summary>
        public static RENVINIX.Atlas.Api.Data.Functions.ByteOrderType ToDto(this MESL.SqlRace.Enumerators.ByteOrderType byteOrder)
        {
            switch (byteOrder)
            {
                case MESL.SqlRace.Enumerators.ByteOrderType.Unknown:
                    return ByteOrderType.Unknown;
                case MESL.SqlRace.Enumerators.ByteOrderType.BigEndian:
                    return ByteOrderType.BigEndian;
                default:
                    throw new InvalidOperationException("Unknown sql race byte order enum");
            }
        }

        /// <summary>
        /// The three modes map by name; an unlisted value throws rather than falling back to
        /// Standard.
        /// </summary>
        public static MESL.SqlRace.Enumerators.CalculationMode ToDto(this RENVINIX.Atlas.Api.Data.Functions.CalculationMode calculationMode)
        {
            switch (calculationMode)
            {
                case CalculationMode.Standard:
                    return MESL.SqlRace.Enumerators.CalculationMode.Standard;
                case CalculationMode.SummaryCountMatching:
                    return MESL.SqlRace.Enumerators.CalculationMode.SummaryCountMatching;
                case CalculationMode.SummaryCountNotMatching:
                    return MESL.SqlRace.Enumerators.CalculationMode.SummaryCountNotMatching;
                default:
                    throw new InvalidOperationException("Unknown calculation mode enum");
            }
        }

        /// <summary>
        /// Mirror of the previous mapping; both switches must list the same members for every value
        /// to survive a round trip.
        /// </summary>
        public static RENVINIX.Atlas.Api.Data.Functions.CalculationMode ToDto(this MESL.SqlRace.Enumerators.CalculationMode calculationMode)
        {
            switch (calculationMode)
            {
                case MESL.SqlRace.Enumerators.CalculationMode.Standard:
                    return CalculationMode.Standard;
                case MESL.SqlRace.Enumerators.CalculationMode.SummaryCountMatching:
                    return CalculationMode.SummaryCountMatching;
                case MESL.SqlRace.Enumerators.CalculationMode.SummaryCountNotMatching:
                    return CalculationMode.SummaryCountNotMatching;
                default:
                    throw new InvalidOperationException("Unknown sql race calculation mode enum");
            }
        }

        /// <summary>
        /// Handles only Calculated and UserDefined. The target enum lives in the library's
        /// Domain.Functions namespace, not in Enumerators as the byte order and calculation mode
        /// targets do.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.ConstantType ToDto(this RENVINIX.Atlas.Api.Data.Functions.ConstantType constantType)
        {
            switch (constantType)
            {
                case ConstantType.Calculated:
                    return MESL.SqlRace.Domain.Functions.ConstantType.Calculated;
                case ConstantType.UserDefined:
                    return MESL.SqlRace.Domain.Functions.ConstantType.UserDefined;
                default:
                    throw new InvalidOperationException("Unknown constant type enum");
            }
        }

        /// <summary>
        /// Inverse of the constant type mapping, with its own message so that a failure shows which
        /// direction was converting.
        /// </summary>
        public static RENVINIX.Atlas.Api.Data.Functions.ConstantType ToDto(this MESL.SqlRace.Domain.Functions.ConstantType constantType)
        {
            switch (constantType)
            {
                case MESL.SqlRace.Domain.Functions.ConstantType.Calculated:
                    return ConstantType.Calculated;
                case MESL.SqlRace.Domain.Functions.ConstantType.UserDefined:
                    return ConstantType.UserDefined;
                default:
                    throw new InvalidOperationException("Unknown sql race constant type enum");
            }
        }

        /// <summary>
        /// Scalar and Complex are the only accepted values; anything else throws.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.ConstantValueType ToDto(this RENVINIX.Atlas.Api.Data.Functions.ConstantValueType constantValueType)
        {
            switch (constantValueType)
            {
                case ConstantValueType.Scalar:
                    return MESL.SqlRace.Domain.Functions.ConstantValueType.Scalar;
                case ConstantValueType.Complex:
                    return MESL.SqlRace.Domain.Functions.ConstantValueType.Complex;
                default:
                    throw new InvalidOperationException("Unknown constant value type enum");
            }
        }

        /// <summary>
        /// Inverse of the value type mapping; the library value must be Scalar or Complex.
        /// </summary>
        public static RENVINIX.Atlas.Api.Data.Functions.ConstantValueType ToDto(this MESL.SqlRace.Domain.Functions.ConstantValueType constantValueType)
        {
            switch (constantValueType)
            {
                case MESL.SqlRace.Domain.Functions.ConstantValueType.Scalar:
                    return ConstantValueType.Scalar;
                case MESL.SqlRace.Domain.Functions.ConstantValueType.Complex:
                    return ConstantValueType.Complex;
                default:
                    throw new InvalidOperationException("Unknown sql race constant value type enum");
            }
        }

        /// <summary>
        /// Builds a fresh results object and copies the library's errors and warnings into it in
        /// enumeration order, wrapping each item through ToWrapper. A null argument yields empty
        /// Errors and Warnings instead of an exception, which is how validation results without
        /// build results still convert.
        /// </summary>
        public static IFunctionBuildResults ToDto(this MESL.SqlRace.Domain.Functions.FunctionBuildResults sqlRaceFunctionBuildResults)
        {
            var buildResults = new FunctionBuildResults();
            // An extension method can be called on a null receiver, so this check is what turns a
            // null input into an empty result rather than a NullReferenceException.
            if (sqlRaceFunctionBuildResults != null)
            {
                foreach (var sqlRaceError in sqlRaceFunctionBuildResults.Errors)
                {
                    // One new wrapper per library error, so the Errors count equals the source
                    // count.
                    buildResults.Errors.Add(sqlRaceError.ToWrapper());
                }
                foreach (var sqlRaceWarning in sqlRaceFunctionBuildResults.Warnings)
                {
                    buildResults.Warnings.Add(sqlRaceWarning.ToWrapper());
                }
            }
            return buildResults;
        }

        /// <summary>
        /// Covers CSharp, Fdl and DotNet; the target enum is reached through the
        /// sqlRaceFunctionsInterfaces alias.
        /// </summary>
        public static sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode ToDto(this RENVINIX.Atlas.Api.Data.Functions.FunctionMode functionMode)
        {
            switch (functionMode)
            {
                case RENVINIX.Atlas.Api.Data.Functions.FunctionMode.CSharp:
                    return sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode.CSharp;
                case RENVINIX.Atlas.Api.Data.Functions.FunctionMode.Fdl:
                    return sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode.Fdl;
                case RENVINIX.Atlas.Api.Data.Functions.FunctionMode.DotNet:
                    return sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode.DotNet;
                default:
                    throw new InvalidOperationException("Unknown function mode enum");
            }
        }

        /// <summary>
        /// Reverse of the function mode mapping; a value outside the three modes throws.
        /// </summary>
        public static RENVINIX.Atlas.Api.Data.Functions.FunctionMode ToDto(this sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode functionMode)
        {
            switch (functionMode)
            {
                case sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode.CSharp:
                    return RENVINIX.Atlas.Api.Data.Functions.FunctionMode.CSharp;
                case sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode.Fdl:
                    return RENVINIX.Atlas.Api.Data.Functions.FunctionMode.Fdl;
                case sqlRaceFunctionsInterfaces.Interfaces.Enums.FunctionMode.DotNet:
                    return RENVINIX.Atlas.Api.Data.Functions.FunctionMode.DotNet;
                default:
                    throw new InvalidOperationException("Unknown sql race function mode enum");
            }
        }

        /// <summary>
        /// Converts the nested BuildResults through the overload above, then wraps each validation
        /// error. Only validation errors are copied at this level; build errors and warnings stay
        /// inside BuildResults.
        /// </summary>
        public static IFunctionValidationResults ToDto(this MESL.SqlRace.Domain.Functions.FunctionValidationResults sqlRaceFunctionValidationResults)
        {
            var wrapper = new FunctionValidationResults
            {
                BuildResults = sqlRaceFunctionValidationResults.BuildResults.ToDto(),
            };

            // Validation errors are wrapped one by one in source order and kept apart from the
            // build errors.
            foreach (var sqlRaceError in sqlRaceFunctionValidationResults.Errors)
            {
                wrapper.Errors.Add(sqlRaceError.ToWrapper());
            }
            return wrapper;
        }

        /* internal sqlrace -> wrapper */

        public static ICalculationModeInfoDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.CalculationModeInfoDefinition internalSqlRace)
            => new CalculationModeInfoDefinition(internalSqlRace);

        /// <summary>
        /// Wraps the library constant definition in a new ConstantDefinition. Every call creates a
        /// new wrapper, so two calls on the same object give two distinct wrappers.
        /// </summary>
        public static IConstantDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.IConstantDefinition internalSqlRace)
            => new ConstantDefinition(internalSqlRace);

        /// <summary>
        /// Wraps a library C# implementation definition in this namespace's
        /// CSharpFunctionImplementationDefinition.
        /// </summary>
        public static ICSharpFunctionImplementationDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.CSharp.ICSharpFunctionImplementationDefinition internalSqlRace)
            => new CSharpFunctionImplementationDefinition(internalSqlRace);

        /// <summary>
        /// Wraps a library .NET implementation definition; the parameter is the concrete library
        /// class, not an interface.
        /// </summary>
        public static IDotNetFunctionImplementationDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.DotNet.DotNetFunctionImplementationDefinition internalSqlRace)
            => new DotNetFunctionImplementationDefinition(internalSqlRace);

        /// <summary>
        /// Returns the concrete DotNetCompilationError class rather than IFunctionBuildError, so
        /// callers keep that class's own members. The dispatcher below widens the result to
        /// IFunctionBuildError.
        /// </summary>
        public static DotNetCompilationError ToWrapper(this MESL.SqlRace.Domain.Functions.DotNetCompilation.DotNetCompilationError internalSqlRace)
            => new DotNetCompilationError(internalSqlRace);

        /// <summary>
        /// The FdlBuildError wrapper forwards ErrorText and IsWarning to the object passed here.
        /// </summary>
        public static IFunctionBuildError ToWrapper(this MESL.SqlRace.Domain.Functions.Fdl.FdlBuildError internalSqlRace)
            => new FdlBuildError(internalSqlRace);

        /// <summary>
        /// Chosen when the static type is the library's FunctionBuildError class; the
        /// interface-typed overload further down reaches it through a type test.
        /// </summary>
        public static IFunctionBuildError ToWrapper(this MESL.SqlRace.Domain.Functions.FunctionBuildError internalSqlRace)
            => new FunctionBuildError(internalSqlRace);

        /// <summary>
        /// Each execution strategy class gets its own overload, which the interface-typed
        /// dispatcher further down selects.
        /// </summary>
        public static IFunctionExecutionStrategyDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.ExecuteOnEveryDataRequestDefinition internalSqlRace)
            => new ExecuteOnEveryDataRequestDefinition(internalSqlRace);

        /// <summary>
        /// Wraps the session-end strategy; the same result interface is returned as for the
        /// every-request strategy.
        /// </summary>
        public static IFunctionExecutionStrategyDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.ExecuteOnSessionEndDefinition internalSqlRace)
            => new ExecuteOnSessionEndDefinition(internalSqlRace);

        public static IFdlFunctionImplementationDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.Fdl.IFdlFunctionImplementationDefinition internalSqlRace)
            => new FdlFunctionImplementationDefinition(internalSqlRace);

        /// <summary>
        /// Picks the concrete overload from the runtime type. Each pattern variable has a concrete
        /// static type, so its ToWrapper call binds to a specific overload instead of recursing
        /// into this one. The checks run in the order shown and the first match wins. An
        /// FdlBuildError, for example, fails the first two tests and is wrapped by the third. Any
        /// other implementation throws.
        /// </summary>
        public static IFunctionBuildError ToWrapper(this MESL.SqlRace.Domain.Functions.IFunctionBuildError internalSqlRace)
        {
            if (internalSqlRace is MESL.SqlRace.Domain.Functions.FunctionBuildError genericBuildError)
            {
                return genericBuildError.ToWrapper();
            }
            if (internalSqlRace is MESL.SqlRace.Domain.Functions.DotNetCompilation.DotNetCompilationError dotNetCompilationBuildError)
            {
                return dotNetCompilationBuildError.ToWrapper();
            }
            if (internalSqlRace is MESL.SqlRace.Domain.Functions.Fdl.FdlBuildError fdlBuildError)
            {
                return fdlBuildError.ToWrapper();
            }
            throw new InvalidOperationException("Unknown sql race function build error");
        }

        /// <summary>
        /// No type test is made, so every IFunctionDefinition implementation is wrapped the same
        /// way.
        /// </summary>
        public static IFunctionDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.IFunctionDefinition internalSqlRace)
            => new FunctionDefinition(internalSqlRace);

        /// <summary>
        /// Same dispatch as for build errors, over the two execution strategy classes; any other
        /// IFunctionExecutionStrategyDefinition throws.
        /// </summary>
        public static IFunctionExecutionStrategyDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.IFunctionExecutionStrategyDefinition internalSqlRace)
        {
            if (internalSqlRace is MESL.SqlRace.Domain.Functions.ExecuteOnEveryDataRequestDefinition executeOnEveryDataRequestDefinition)
            {
                return executeOnEveryDataRequestDefinition.ToWrapper();
            }
            if (internalSqlRace is MESL.SqlRace.Domain.Functions.ExecuteOnSessionEndDefinition executeOnSessionEndDefinition)
            {
                return executeOnSessionEndDefinition.ToWrapper();
            }
            throw new InvalidOperationException("Unknown sql race execution strategy definition");
        }

        /// <summary>
        /// Wraps an output parameter definition; the parameter is the concrete library class.
        /// </summary>
        public static IFunctionOutputParameterDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition internalSqlRace)
            => new FunctionOutputParameterDefinition(internalSqlRace);

        /// <summary>
        /// Accepts any IFunctionValidationError implementation without a type test.
        /// </summary>
        public static IFunctionValidationError ToWrapper(this MESL.SqlRace.Domain.Functions.IFunctionValidationError internalSqlRace)
            => new FunctionValidationError(internalSqlRace);

        public static IProcessorInstanceDefinition ToWrapper(this MESL.SqlRace.Domain.Functions.IProcessorInstanceDefinition internalSqlRace)
            => new ProcessorInstanceDefinition(internalSqlRace);
        
        /// <summary>
        /// Wraps output data in a new OutputData each time it is called.
        /// </summary>
        public static IOutputData ToWrapper(this MESL.SqlRace.Domain.Functions.IOutputData internalSqlRace)
            => new OutputData(internalSqlRace);

        /// <summary>
        /// Wraps a processor reference; the parameter is the concrete library class.
        /// </summary>
        public static IProcessorReference ToWrapper(this MESL.SqlRace.Domain.Functions.ProcessorReference internalSqlRace)
            => new ProcessorReference(internalSqlRace);

        /* API wrapper -> internal SQLRace */

        public static MESL.SqlRace.Domain.Functions.CalculationModeInfoDefinition ToInternal(this ICalculationModeInfoDefinition wrapper)
            => wrapper.ToInternal<ICalculationModeInfoDefinition, RENVINIX.Atlas.Platform.Data.Functions.CalculationModeInfoDefinition, MESL.SqlRace.Domain.Functions.CalculationModeInfoDefinition>();

        /// <summary>
        /// Hands the wrapper to the generic ToInternal with three type arguments: the API
        /// interface, the wrapper class from this namespace and the library type expected back.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.IConstantDefinition ToInternal(this IConstantDefinition wrapper)
            => wrapper.ToInternal<IConstantDefinition, RENVINIX.Atlas.Platform.Data.Functions.ConstantDefinition, MESL.SqlRace.Domain.Functions.IConstantDefinition>();

        /// <summary>
        /// Same pattern for C# implementation definitions; the library interface type is the one
        /// returned.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.CSharp.ICSharpFunctionImplementationDefinition ToInternal(this ICSharpFunctionImplementationDefinition wrapper)
            => wrapper.ToInternal<ICSharpFunctionImplementationDefinition, RENVINIX.Atlas.Platform.Data.Functions.CSharpFunctionImplementationDefinition, MESL.SqlRace.Domain.Functions.CSharp.ICSharpFunctionImplementationDefinition>();

        public static MESL.SqlRace.Domain.Functions.DotNet.DotNetFunctionImplementationDefinition ToInternal(this IDotNetFunctionImplementationDefinition wrapper)
            => wrapper.ToInternal<IDotNetFunctionImplementationDefinition, RENVINIX.Atlas.Platform.Data.Functions.DotNetFunctionImplementationDefinition, MESL.SqlRace.Domain.Functions.DotNet.DotNetFunctionImplementationDefinition>();

        /// <summary>
        /// The unqualified FdlFunctionImplementationDefinition resolves to the class in this
        /// namespace, the same class the neighbouring overloads name with full qualification.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.Fdl.IFdlFunctionImplementationDefinition ToInternal(this IFdlFunctionImplementationDefinition wrapper)
            => wrapper.ToInternal<IFdlFunctionImplementationDefinition, FdlFunctionImplementationDefinition, MESL.SqlRace.Domain.Functions.Fdl.IFdlFunctionImplementationDefinition>();

        /// <summary>
        /// Tests the wrapper against this namespace's three build error classes. An
        /// IFunctionBuildError from any other class throws, even one with the same members. The
        /// matched class becomes the generic call's second type argument, paired with the library
        /// type that class wraps.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.IFunctionBuildError ToInternal(this IFunctionBuildError wrapper)
        {
            if (wrapper is FunctionBuildError genericBuildError)
            {
                return genericBuildError.ToInternal<IFunctionBuildError, FunctionBuildError, MESL.SqlRace.Domain.Functions.FunctionBuildError>();
            }
            if (wrapper is DotNetCompilationError dotNetBuildError)
            {
                return dotNetBuildError.ToInternal<IFunctionBuildError, DotNetCompilationError, MESL.SqlRace.Domain.Functions.DotNetCompilation.DotNetCompilationError>();
            }
            if (wrapper is FdlBuildError fdlBuildError)
            {
                return fdlBuildError.ToInternal<IFunctionBuildError, FdlBuildError, MESL.SqlRace.Domain.Functions.Fdl.FdlBuildError>();
            }
            throw new InvalidOperationException("Unknown sql race function build error");
        }

        public static MESL.SqlRace.Domain.Functions.IFunctionDefinition ToInternal(this IFunctionDefinition wrapper)
            => wrapper.ToInternal<IFunctionDefinition, RENVINIX.Atlas.Platform.Data.Functions.FunctionDefinition, MESL.SqlRace.Domain.Functions.IFunctionDefinition>();

        /// <summary>
        /// Dispatches on the two execution strategy wrapper classes, mirroring the ToWrapper
        /// dispatcher; other implementations throw.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.IFunctionExecutionStrategyDefinition ToInternal(this IFunctionExecutionStrategyDefinition wrapper)
        {
            if (wrapper is ExecuteOnEveryDataRequestDefinition evEvery)
            {
                return evEvery.ToInternal<IFunctionExecutionStrategyDefinition, ExecuteOnEveryDataRequestDefinition, MESL.SqlRace.Domain.Functions.ExecuteOnEveryDataRequestDefinition>();
            }
            // Only the type is tested here, so the next line casts again with as; after this check
            // that cast cannot produce null.
            if (wrapper is ExecuteOnSessionEndDefinition)
            {
                return (wrapper as ExecuteOnSessionEndDefinition).ToInternal<IFunctionExecutionStrategyDefinition, ExecuteOnSessionEndDefinition, MESL.SqlRace.Domain.Functions.ExecuteOnSessionEndDefinition>();
            }
            throw new InvalidOperationException("Unknown execution strategy definition");
        }

        /// <summary>
        /// Output parameters convert back to the concrete library class, matching the ToWrapper
        /// overload's parameter type.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition ToInternal(this IFunctionOutputParameterDefinition wrapper)
            => wrapper.ToInternal<IFunctionOutputParameterDefinition, RENVINIX.Atlas.Platform.Data.Functions.FunctionOutputParameterDefinition, MESL.SqlRace.Domain.Functions.FunctionOutputParameterDefinition>();

        public static MESL.SqlRace.Domain.Functions.IFunctionValidationError ToInternal(this IFunctionValidationError wrapper)
            => wrapper.ToInternal<IFunctionValidationError, RENVINIX.Atlas.Platform.Data.Functions.FunctionValidationError, MESL.SqlRace.Domain.Functions.IFunctionValidationError>();

        public static MESL.SqlRace.Domain.Functions.IProcessorInstanceDefinition ToInternal(this IProcessorInstanceDefinition wrapper)
            => wrapper.ToInternal<IProcessorInstanceDefinition, RENVINIX.Atlas.Platform.Data.Functions.ProcessorInstanceDefinition, MESL.SqlRace.Domain.Functions.IProcessorInstanceDefinition>();

        /// <summary>
        /// Last of the reverse conversions; like the others, it names the concrete
        /// ProcessorReference wrapper class as the second type argument.
        /// </summary>
        public static MESL.SqlRace.Domain.Functions.ProcessorReference ToInternal(this IProcessorReference wrapper)
            => wrapper.ToInternal<IProcessorReference, RENVINIX.Atlas.Platform.Data.Functions.ProcessorReference, MESL.SqlRace.Domain.Functions.ProcessorReference>();
    }
}
