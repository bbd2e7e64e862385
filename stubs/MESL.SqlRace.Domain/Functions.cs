// Working replacement for the session-data library: function definitions, the function manager and function parameters.
namespace MESL.SqlRace.Functions.Interfaces.Enums
{
    public enum FunctionMode
    {
        Fdl,
        CSharp,
        DotNet
    }
}

namespace MESL.SqlRace.Domain.Functions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using MESL.SqlRace.Domain.Functions.CSharp;
    using MESL.SqlRace.Domain.Functions.DotNet;
    using MESL.SqlRace.Domain.Functions.Fdl;
    using MESL.SqlRace.Enumerators;
    using SELNEVO.Core;
    using FunctionMode = MESL.SqlRace.Functions.Interfaces.Enums.FunctionMode;

    public enum ConstantType
    {
        UserDefined,
        Calculated
    }

    public enum ConstantValueType
    {
        Scalar,
        Complex
    }

    public interface IConstantDefinition
    {
        string Name { get; }

        ConstantType Type { get; }

        string Value { get; }

        ConstantValueType ValueType { get; }
    }

    public class ConstantDefinition : IConstantDefinition
    {
        public ConstantDefinition(string name, string value, ConstantType type, ConstantValueType valueType)
        {
            this.Name = name;
            this.Value = value;
            this.Type = type;
            this.ValueType = valueType;
        }

        public string Name { get; }

        public ConstantType Type { get; }

        public string Value { get; }

        public ConstantValueType ValueType { get; }
    }

    public class CalculationModeInfoDefinition
    {
        public CalculationMode Mode { get; set; } = CalculationMode.Standard;

        /// <summary>Samples per second the function is calculated at; 0 calculates at the input samples.</summary>
        public double Frequency { get; set; }
    }

    public interface IFunctionExecutionStrategyDefinition
    {
        Guid ExecutionStrategyId { get; }
    }

    public class ExecuteOnEveryDataRequestDefinition : IFunctionExecutionStrategyDefinition
    {
        public static readonly Guid Id = new Guid("6b1d7d0e-6a57-4a43-9c55-3f5e0f2f7a01");

        public Guid ExecutionStrategyId => Id;
    }

    public class ExecuteOnSessionEndDefinition : IFunctionExecutionStrategyDefinition
    {
        public static readonly Guid Id = new Guid("6b1d7d0e-6a57-4a43-9c55-3f5e0f2f7a02");

        public Guid ExecutionStrategyId => Id;
    }

    public interface IFunctionImplementationDefinition
    {
        Guid ImplementationId { get; }
    }

    public interface IFunctionBuildError
    {
        string ErrorText { get; }

        bool IsWarning { get; }
    }

    public class FunctionBuildError : IFunctionBuildError
    {
        public FunctionBuildError(string errorText)
        {
            this.ErrorText = errorText;
        }

        public string ErrorText { get; }

        public bool IsWarning { get; private set; }

        public static FunctionBuildError CreateWarning(string errorText) => new FunctionBuildError(errorText) { IsWarning = true };
    }

    public class FunctionBuildResults
    {
        public IList<IFunctionBuildError> Errors { get; } = new List<IFunctionBuildError>();

        public IList<IFunctionBuildError> Warnings { get; } = new List<IFunctionBuildError>();

        internal void Add(IFunctionBuildError error)
        {
            (error.IsWarning ? this.Warnings : this.Errors).Add(error);
        }
    }

    public interface IFunctionValidationError
    {
        uint ErrorId { get; }

        string ErrorText { get; }
    }

    public class FunctionValidationError : IFunctionValidationError
    {
        public FunctionValidationError(uint errorId, string errorText)
        {
            this.ErrorId = errorId;
            this.ErrorText = errorText;
        }

        public uint ErrorId { get; }

        public string ErrorText { get; }
    }

    public class FunctionValidationResults
    {
        public FunctionBuildResults BuildResults { get; internal set; } = new FunctionBuildResults();

        public IList<IFunctionValidationError> Errors { get; } = new List<IFunctionValidationError>();
    }

    public class ProcessorReference
    {
        public ProcessorReference(Guid uniqueIdentifier, string name, int argumentCount, string description)
        {
            this.UniqueIdentifier = uniqueIdentifier;
            this.Name = name;
            this.ArgumentCount = argumentCount;
            this.Description = description;
        }

        public Guid UniqueIdentifier { get; }

        public string Name { get; }

        public int ArgumentCount { get; }

        public string Description { get; }
    }

    public interface IProcessorReferenceProvider
    {
        IEnumerable<ProcessorReference> GetProcessorReferences();
    }

    public interface IProcessorInstanceDefinition
    {
        List<string> InputParameterIdentifiers { get; }

        Guid ProcessorUniqueIdentifier { get; }
    }

    public class ProcessorInstanceDefinition : IProcessorInstanceDefinition
    {
        public ProcessorInstanceDefinition(Guid processorUniqueIdentifier, IEnumerable<string> inputParameterIdentifiers)
        {
            this.ProcessorUniqueIdentifier = processorUniqueIdentifier;
            this.InputParameterIdentifiers = inputParameterIdentifiers?.ToList() ?? new List<string>();
        }

        public List<string> InputParameterIdentifiers { get; }

        public Guid ProcessorUniqueIdentifier { get; }
    }

    /// <summary>The processors a function can call: the maths functions its expressions may use.</summary>
    public static class FunctionsFactory
    {
        internal static readonly IReadOnlyList<ProcessorReference> Processors = new[]
        {
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000001"), "Abs", 1, "Absolute value"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000002"), "Sqrt", 1, "Square root"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000003"), "Pow", 2, "First argument raised to the second"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000004"), "Min", 2, "Smaller of two values"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000005"), "Max", 2, "Larger of two values"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000006"), "Sin", 1, "Sine (radians)"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000007"), "Cos", 1, "Cosine (radians)"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000008"), "Log", 1, "Natural logarithm"),
            new ProcessorReference(new Guid("b5d3c1a0-0000-4000-8000-000000000009"), "Exp", 1, "e raised to the value")
        };

        public static IProcessorReferenceProvider CreateProcessorReferenceProvider() => new ProcessorReferenceProvider();

        private sealed class ProcessorReferenceProvider : IProcessorReferenceProvider
        {
            public IEnumerable<ProcessorReference> GetProcessorReferences() => Processors;
        }
    }

    public class FunctionOutputParameterDefinition
    {
        public FunctionOutputParameterDefinition()
        {
            this.InstanceIdentifier = Guid.NewGuid();
        }

        public string ApplicationName { get; set; }

        public short BitShift { get; set; }

        public ByteOrderType ByteOrder { get; set; } = ByteOrderType.Unknown;

        public string ConversionFunctionName { get; set; }

        public uint DataBitMask { get; set; } = uint.MaxValue;

        public string Description { get; set; }

        public uint ErrorBitMask { get; set; }

        public string Format { get; set; } = "%5.2f";

        public string FormatOverride { get; set; }

        /// <summary>The parameter identifier the output appears under: its name and application.</summary>
        public string Identifier => string.IsNullOrEmpty(this.ApplicationName) ? this.Name : $"{this.Name}:{this.ApplicationName}";

        public Guid InstanceIdentifier { get; set; }

        public string MaximumValue { get; set; } = "100";

        public string MinimumValue { get; set; } = "0";

        public string Name { get; set; }

        public double OffsetValue { get; set; }

        public bool ShowInBrowser { get; set; } = true;

        public string Units { get; set; }

        public double WarningMaximumValue { get; set; } = 100;

        public double WarningMinimumValue { get; set; }
    }

    public interface IFunctionDefinition
    {
        bool CalculateOverWholeSession { get; set; }

        CalculationModeInfoDefinition CalculationModeInfoDefinition { get; }

        IFunctionExecutionStrategyDefinition ExecutionStrategyDefinition { get; set; }

        string FullFilePath { get; set; }

        string FunctionFolder { get; set; }

        FunctionMode FunctionMode { get; set; }

        IFunctionImplementationDefinition ImplementationDefinition { get; }

        List<string> InputParameterIdentifiers { get; }

        Guid InstanceIdentifier { get; }

        bool InterpolateBetweenSamples { get; set; }

        bool JoinGapsAroundNull { get; set; }

        string Name { get; set; }

        List<FunctionOutputParameterDefinition> OutputParameterDefinitions { get; }

        List<IProcessorInstanceDefinition> ProcessorInstanceDefinitions { get; }

        string RelativePath { get; set; }

        bool ShouldHide { get; set; }

        bool ShouldPersist { get; set; }

        bool StoreInSession { get; set; }

        void SetInstanceIdentifier(Guid instanceIdentifier);
    }

    public class FunctionDefinition : IFunctionDefinition
    {
        internal FunctionDefinition(IFunctionImplementationDefinition implementationDefinition, FunctionMode functionMode, CalculationModeInfoDefinition calculationModeInfoDefinition)
        {
            this.ImplementationDefinition = implementationDefinition;
            this.FunctionMode = functionMode;
            this.CalculationModeInfoDefinition = calculationModeInfoDefinition ?? new CalculationModeInfoDefinition();
            this.InstanceIdentifier = Guid.NewGuid();
            this.ExecutionStrategyDefinition = new ExecuteOnEveryDataRequestDefinition();
        }

        public bool CalculateOverWholeSession { get; set; }

        public CalculationModeInfoDefinition CalculationModeInfoDefinition { get; }

        public IFunctionExecutionStrategyDefinition ExecutionStrategyDefinition { get; set; }

        public string FullFilePath { get; set; }

        public string FunctionFolder { get; set; }

        public FunctionMode FunctionMode { get; set; }

        public IFunctionImplementationDefinition ImplementationDefinition { get; }

        public List<string> InputParameterIdentifiers { get; } = new List<string>();

        public Guid InstanceIdentifier { get; private set; }

        public bool InterpolateBetweenSamples { get; set; } = true;

        public bool JoinGapsAroundNull { get; set; }

        public string Name { get; set; }

        public List<FunctionOutputParameterDefinition> OutputParameterDefinitions { get; } = new List<FunctionOutputParameterDefinition>();

        public List<IProcessorInstanceDefinition> ProcessorInstanceDefinitions { get; } = new List<IProcessorInstanceDefinition>();

        public string RelativePath { get; set; }

        public bool ShouldHide { get; set; }

        public bool ShouldPersist { get; set; } = true;

        public bool StoreInSession { get; set; }

        public void SetInstanceIdentifier(Guid instanceIdentifier) => this.InstanceIdentifier = instanceIdentifier;
    }

    public class FunctionAddedEventArgs : EventArgs
    {
        public FunctionAddedEventArgs(Guid id) => this.FunctionDefinitionInstanceId = id;

        public Guid FunctionDefinitionInstanceId { get; }
    }

    public class FunctionModifiedEventArgs : EventArgs
    {
        public FunctionModifiedEventArgs(Guid id) => this.FunctionDefinitionInstanceId = id;

        public Guid FunctionDefinitionInstanceId { get; }
    }

    public class FunctionRemovedEventArgs : EventArgs
    {
        public FunctionRemovedEventArgs(Guid id) => this.FunctionDefinitionInstanceId = id;

        public Guid FunctionDefinitionInstanceId { get; }
    }

    public class FunctionRenamedEventArgs : EventArgs
    {
        public FunctionRenamedEventArgs(Guid id) => this.FunctionDefinitionInstanceId = id;

        public Guid FunctionDefinitionInstanceId { get; }
    }

    public interface IFunctionManager
    {
        event EventHandler<FunctionAddedEventArgs> FunctionAdded;

        event EventHandler<FunctionModifiedEventArgs> FunctionModified;

        event EventHandler<FunctionRemovedEventArgs> FunctionRemoved;

        event EventHandler<FunctionRenamedEventArgs> FunctionRenamed;

        IEnumerable<IConstantDefinition> ConstantDefinitions { get; }

        IEnumerable<IFunctionDefinition> FunctionDefinitions { get; }

        void AddConstantDefinition(IConstantDefinition constantDefinition);

        void RemoveConstantDefinition(string constantName);

        IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId);

        IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId, FunctionMode functionMode, CalculationModeInfoDefinition calculationModeInfoDefinition);

        IFunctionDefinition GetFunctionDefinition(Guid instanceIdentifier);

        FunctionBuildResults Build(IFunctionDefinition functionDefinition);

        FunctionValidationResults Validate(IFunctionDefinition functionDefinition);

        void Save(IFunctionDefinition functionDefinition);

        void Remove(IFunctionDefinition functionDefinition);
    }

    public static class FunctionManagerFactory
    {
        private static readonly Lazy<FunctionManager> Instance = new Lazy<FunctionManager>(() => new FunctionManager());

        public static IFunctionManager Create() => Instance.Value;

        internal static FunctionManager Current => Instance.Value;
    }

    /// <summary>
    /// Holds the function definitions and constants, builds functions (expressions through the
    /// expression evaluator, .NET functions as given) and publishes each built function's outputs as
    /// function parameters of the open sessions.
    /// </summary>
    public class FunctionManager : IFunctionManager
    {
        private readonly object sync = new object();
        private readonly List<IFunctionDefinition> definitions = new List<IFunctionDefinition>();
        private readonly List<IConstantDefinition> constants = new List<IConstantDefinition>();
        private readonly Dictionary<Guid, CompiledFunction> built = new Dictionary<Guid, CompiledFunction>();
        private readonly Dictionary<Guid, string> savedNames = new Dictionary<Guid, string>();

        internal FunctionManager()
        {
        }

        public event EventHandler<FunctionAddedEventArgs> FunctionAdded;

        public event EventHandler<FunctionModifiedEventArgs> FunctionModified;

        public event EventHandler<FunctionRemovedEventArgs> FunctionRemoved;

        public event EventHandler<FunctionRenamedEventArgs> FunctionRenamed;

        public IEnumerable<IConstantDefinition> ConstantDefinitions
        {
            get
            {
                lock (this.sync)
                {
                    return this.constants.ToList();
                }
            }
        }

        public IEnumerable<IFunctionDefinition> FunctionDefinitions
        {
            get
            {
                lock (this.sync)
                {
                    return this.definitions.ToList();
                }
            }
        }

        public void AddConstantDefinition(IConstantDefinition constantDefinition)
        {
            lock (this.sync)
            {
                this.constants.RemoveAll(c => c.Name == constantDefinition.Name);
                this.constants.Add(constantDefinition);
            }
        }

        public void RemoveConstantDefinition(string constantName)
        {
            lock (this.sync)
            {
                this.constants.RemoveAll(c => c.Name == constantName);
            }
        }

        public IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId)
        {
            var mode = functionBuilderId == CSharpFunctionConstants.UniqueId ? FunctionMode.CSharp
                : functionBuilderId == DotNetFunctionConstants.UniqueId ? FunctionMode.DotNet
                : FunctionMode.Fdl;
            return this.CreateFunctionDefinition(functionBuilderId, mode, new CalculationModeInfoDefinition());
        }

        public IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId, FunctionMode functionMode, CalculationModeInfoDefinition calculationModeInfoDefinition)
        {
            IFunctionImplementationDefinition implementation;
            if (functionBuilderId == FdlFunctionConstants.UniqueId)
            {
                implementation = new FdlFunctionImplementationDefinition();
            }
            else if (functionBuilderId == CSharpFunctionConstants.UniqueId)
            {
                implementation = new CSharpFunctionImplementationDefinition();
            }
            else if (functionBuilderId == DotNetFunctionConstants.UniqueId)
            {
                implementation = new DotNetFunctionImplementationDefinition();
            }
            else
            {
                throw new ArgumentException($"No function builder has the id {functionBuilderId}.", nameof(functionBuilderId));
            }

            var definition = new FunctionDefinition(implementation, functionMode, calculationModeInfoDefinition);
            lock (this.sync)
            {
                this.definitions.Add(definition);
            }

            this.FunctionAdded?.Invoke(this, new FunctionAddedEventArgs(definition.InstanceIdentifier));
            return definition;
        }

        public IFunctionDefinition GetFunctionDefinition(Guid instanceIdentifier)
        {
            lock (this.sync)
            {
                return this.definitions.FirstOrDefault(d => d.InstanceIdentifier == instanceIdentifier);
            }
        }

        /// <summary>Compiles the function; on success its outputs become function parameters of the open sessions.</summary>
        public FunctionBuildResults Build(IFunctionDefinition functionDefinition)
        {
            var results = new FunctionBuildResults();
            var compiled = this.Compile(functionDefinition, results);
            if (compiled == null)
            {
                return results;
            }

            lock (this.sync)
            {
                if (!this.definitions.Contains(functionDefinition))
                {
                    this.definitions.Add(functionDefinition);
                }

                this.built[functionDefinition.InstanceIdentifier] = compiled;
            }

            foreach (var session in SessionManager.AllOpenSessions())
            {
                this.Publish(session, compiled);
            }

            return results;
        }

        /// <summary>Checks the definition (name, outputs, inputs, code) without publishing it.</summary>
        public FunctionValidationResults Validate(IFunctionDefinition functionDefinition)
        {
            var results = new FunctionValidationResults();
            if (string.IsNullOrWhiteSpace(functionDefinition.Name))
            {
                results.Errors.Add(new FunctionValidationError(1, "The function has no name."));
            }

            if (functionDefinition.OutputParameterDefinitions.Count == 0)
            {
                results.Errors.Add(new FunctionValidationError(2, "The function has no output parameter."));
            }

            if (functionDefinition.OutputParameterDefinitions.Any(o => string.IsNullOrWhiteSpace(o.Name)))
            {
                results.Errors.Add(new FunctionValidationError(3, "An output parameter has no name."));
            }

            var duplicates = functionDefinition.OutputParameterDefinitions.GroupBy(o => o.Identifier).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            foreach (var duplicate in duplicates)
            {
                results.Errors.Add(new FunctionValidationError(4, $"The output parameter '{duplicate}' appears more than once."));
            }

            if (functionDefinition.InputParameterIdentifiers.Any(string.IsNullOrWhiteSpace))
            {
                results.Errors.Add(new FunctionValidationError(5, "An input parameter identifier is empty."));
            }

            var buildResults = new FunctionBuildResults();
            this.Compile(functionDefinition, buildResults);
            results.BuildResults = buildResults;
            return results;
        }

        /// <summary>Writes the definition as JSON to its file (FullFilePath, else FunctionFolder/RelativePath/Name.json).</summary>
        public void Save(IFunctionDefinition functionDefinition)
        {
            bool renamed;
            lock (this.sync)
            {
                if (!this.definitions.Contains(functionDefinition))
                {
                    this.definitions.Add(functionDefinition);
                }

                renamed = this.savedNames.TryGetValue(functionDefinition.InstanceIdentifier, out var previous) && previous != functionDefinition.Name;
                this.savedNames[functionDefinition.InstanceIdentifier] = functionDefinition.Name;
            }

            if (functionDefinition.ShouldPersist)
            {
                var path = functionDefinition.FullFilePath;
                if (string.IsNullOrWhiteSpace(path) && !string.IsNullOrWhiteSpace(functionDefinition.FunctionFolder))
                {
                    path = Path.Combine(functionDefinition.FunctionFolder, functionDefinition.RelativePath ?? string.Empty, functionDefinition.Name + ".json");
                    functionDefinition.FullFilePath = path;
                }

                if (!string.IsNullOrWhiteSpace(path))
                {
                    var directory = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    File.WriteAllText(path, FunctionFile.Write(functionDefinition));
                }
            }

            if (renamed)
            {
                this.FunctionRenamed?.Invoke(this, new FunctionRenamedEventArgs(functionDefinition.InstanceIdentifier));
            }

            this.FunctionModified?.Invoke(this, new FunctionModifiedEventArgs(functionDefinition.InstanceIdentifier));
        }

        public void Remove(IFunctionDefinition functionDefinition)
        {
            CompiledFunction compiled;
            lock (this.sync)
            {
                this.definitions.Remove(functionDefinition);
                this.built.Remove(functionDefinition.InstanceIdentifier, out compiled);
                this.savedNames.Remove(functionDefinition.InstanceIdentifier);
            }

            if (compiled != null)
            {
                foreach (var session in SessionManager.AllOpenSessions())
                {
                    session.RemoveFunctionParameters(compiled.Definition.OutputParameterDefinitions.Select(o => o.Identifier));
                }
            }

            this.FunctionRemoved?.Invoke(this, new FunctionRemovedEventArgs(functionDefinition.InstanceIdentifier));
        }

        /// <summary>Adds the built functions' outputs to a session that has just loaded its configuration.</summary>
        internal void PublishAll(Session session)
        {
            List<CompiledFunction> functions;
            lock (this.sync)
            {
                functions = this.built.Values.ToList();
            }

            foreach (var function in functions)
            {
                this.Publish(session, function);
            }
        }

        internal CompiledFunction FindBuilt(string name)
        {
            lock (this.sync)
            {
                return this.built.Values.FirstOrDefault(f => f.Definition.Name == name || f.Definition.OutputParameterDefinitions.Any(o => o.Name == name || o.Identifier == name));
            }
        }

        internal Dictionary<string, object> ConstantValues()
        {
            var values = new Dictionary<string, object>();
            foreach (var constant in this.ConstantDefinitions)
            {
                values[constant.Name] = double.TryParse(constant.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : constant.Value;
            }

            return values;
        }

        private CompiledFunction Compile(IFunctionDefinition definition, FunctionBuildResults results)
        {
            switch (definition.ImplementationDefinition)
            {
                case DotNetFunctionImplementationDefinition dotNet:
                    if (dotNet.Function == null)
                    {
                        results.Add(new FunctionBuildError("The .NET function definition has no function to run."));
                        return null;
                    }

                    dotNet.Function.Initialize(this);
                    return new CompiledFunction(definition, null);

                case ICodeImplementationDefinition code:
                    var evaluator = ExpressionEvaluator.TryCreate(code.FunctionCode, definition.InputParameterIdentifiers, this.ConstantValues(), out var error);
                    if (evaluator == null)
                    {
                        results.Add(definition.ImplementationDefinition is FdlFunctionImplementationDefinition ? new FdlBuildError(error) : new FunctionBuildError(error));
                        return null;
                    }

                    return new CompiledFunction(definition, evaluator);

                default:
                    results.Add(new FunctionBuildError("The function has no implementation."));
                    return null;
            }
        }

        private void Publish(Session session, CompiledFunction function)
        {
            var set = session.CreateTransientConfiguration();
            for (var i = 0; i < function.Definition.OutputParameterDefinitions.Count; i++)
            {
                set.AddParameter(new FunctionParameter(function, i));
            }

            session.Apply(set, true);
        }
    }

    /// <summary>A built function: the definition and, for code functions, the compiled expression.</summary>
    internal sealed class CompiledFunction
    {
        public CompiledFunction(IFunctionDefinition definition, ExpressionEvaluator evaluator)
        {
            this.Definition = definition;
            this.Evaluator = evaluator;
        }

        public IFunctionDefinition Definition { get; }

        public ExpressionEvaluator Evaluator { get; }

        /// <summary>Calculates the function's outputs in the session, at the input samples or at the calculation frequency.</summary>
        public IReadOnlyList<Series> Calculate(Session session)
        {
            var definition = this.Definition;
            var inputs = definition.InputParameterIdentifiers.Select(id => session.GetParameterOrDefault(id)?.GetSeries(session) ?? Series.Empty).ToList();
            long[] timestamps;
            var frequency = definition.CalculationModeInfoDefinition?.Frequency ?? 0;
            if (frequency > 0 && session.StartTime != long.MaxValue)
            {
                var step = (long)(1e9 / frequency);
                var count = (int)Math.Min(10_000_000, ((session.EndTime - session.StartTime) / step) + 1);
                timestamps = Enumerable.Range(0, Math.Max(0, count)).Select(i => session.StartTime + (i * step)).ToArray();
            }
            else
            {
                timestamps = inputs.SelectMany(s => s.Timestamps).Distinct().OrderBy(t => t).ToArray();
            }

            var values = inputs.Select(s => timestamps.Select(t => s.ValueAt(t, definition.InterpolateBetweenSamples).Value).ToArray()).ToList();
            var statuses = timestamps.Select(t => inputs.All(s => s.Count > 0) ? DataStatusType.Sample : DataStatusType.Missing).ToArray();
            var context = new ExecutionContext(session, definition, timestamps, values, statuses);

            if (definition.ImplementationDefinition is DotNetFunctionImplementationDefinition dotNet)
            {
                dotNet.Function.Execute(context);
            }
            else
            {
                for (var i = 0; i < timestamps.Length; i++)
                {
                    var arguments = values.Select(v => v[i]).ToArray();
                    context.Output.SetAll(i, this.Evaluator.Evaluate(arguments));
                }
            }

            return context.Output.Results();
        }
    }

    public interface IFunctionInput
    {
        IReadOnlyDictionary<string, int> InputParameterIndexes { get; }

        DataStatusType[] Statuses { get; }

        long[] Timestamps { get; }

        IReadOnlyList<double[]> Values { get; }
    }

    public interface IOutputData
    {
        void Write(long timestamp, sbyte value);

        void Write(long timestamp, byte value);

        void Write(long timestamp, float value);

        void Write(long timestamp, int value);

        void Write(long timestamp, uint value);

        void Write(long timestamp, short value);

        void Write(long timestamp, ushort value);

        void Write(long timestamp, double value);
    }

    public interface IFunctionOutput
    {
        IReadOnlyDictionary<string, int> OutputParameterIndexes { get; }

        IReadOnlyList<IOutputData> OutputParametersData { get; }

        IReadOnlyList<double[]> OutputParametersValues { get; }
    }

    public interface IExecutionContext
    {
        IFunctionInput FunctionInput { get; }

        IFunctionOutput FunctionOutput { get; }

        IDictionary<string, object> Constants { get; }

        double ExecuteFunction(string functionName, long timestamp);
    }

    /// <summary>What a running function sees: its inputs at the calculation times, its outputs, the constants and the other built functions.</summary>
    internal sealed class ExecutionContext : IExecutionContext
    {
        private readonly Session session;

        public ExecutionContext(Session session, IFunctionDefinition definition, long[] timestamps, List<double[]> values, DataStatusType[] statuses)
        {
            this.session = session;
            this.Input = new FunctionInput(definition.InputParameterIdentifiers, timestamps, values, statuses);
            this.Output = new FunctionOutput(definition.OutputParameterDefinitions.Select(o => o.Identifier).ToList(), timestamps);
            this.Constants = FunctionManagerFactory.Current.ConstantValues();
            foreach (var constant in session.Constants)
            {
                this.Constants[constant.Name] = constant.Value;
            }
        }

        public FunctionInput Input { get; }

        public FunctionOutput Output { get; }

        public IFunctionInput FunctionInput => this.Input;

        public IFunctionOutput FunctionOutput => this.Output;

        public IDictionary<string, object> Constants { get; }

        public double ExecuteFunction(string functionName, long timestamp)
        {
            var function = FunctionManagerFactory.Current.FindBuilt(functionName) ?? throw new InvalidOperationException($"No built function is named '{functionName}'.");
            var outputs = function.Calculate(this.session);
            return outputs.Count == 0 ? double.NaN : outputs[0].ValueAt(timestamp, true).Value;
        }
    }

    internal sealed class FunctionInput : IFunctionInput
    {
        public FunctionInput(IList<string> identifiers, long[] timestamps, List<double[]> values, DataStatusType[] statuses)
        {
            this.InputParameterIndexes = identifiers.Select((id, i) => (id, i)).GroupBy(p => p.id).ToDictionary(g => g.Key, g => g.First().i);
            this.Timestamps = timestamps;
            this.Values = values;
            this.Statuses = statuses;
        }

        public IReadOnlyDictionary<string, int> InputParameterIndexes { get; }

        public DataStatusType[] Statuses { get; }

        public long[] Timestamps { get; }

        public IReadOnlyList<double[]> Values { get; }
    }

    /// <summary>The outputs of a run: values by calculation time, plus samples written at other times.</summary>
    internal sealed class FunctionOutput : IFunctionOutput
    {
        private readonly long[] timestamps;
        private readonly List<OutputData> data;

        public FunctionOutput(IList<string> identifiers, long[] timestamps)
        {
            this.timestamps = timestamps;
            this.OutputParameterIndexes = identifiers.Select((id, i) => (id, i)).GroupBy(p => p.id).ToDictionary(g => g.Key, g => g.First().i);
            this.OutputParametersValues = identifiers.Select(_ => Enumerable.Repeat(double.NaN, timestamps.Length).ToArray()).ToList();
            this.data = identifiers.Select(_ => new OutputData()).ToList();
        }

        public IReadOnlyDictionary<string, int> OutputParameterIndexes { get; }

        public IReadOnlyList<IOutputData> OutputParametersData => this.data;

        public IReadOnlyList<double[]> OutputParametersValues { get; }

        public void SetAll(int index, double value)
        {
            foreach (var values in this.OutputParametersValues)
            {
                values[index] = value;
            }
        }

        public IReadOnlyList<Series> Results()
        {
            var results = new List<Series>();
            for (var i = 0; i < this.OutputParametersValues.Count; i++)
            {
                var points = new SortedDictionary<long, double>();
                for (var j = 0; j < this.timestamps.Length; j++)
                {
                    if (!double.IsNaN(this.OutputParametersValues[i][j]))
                    {
                        points[this.timestamps[j]] = this.OutputParametersValues[i][j];
                    }
                }

                foreach (var (time, value) in this.data[i].Samples)
                {
                    points[time] = value;
                }

                results.Add(new Series(points.Keys.ToArray(), points.Values.ToArray()));
            }

            return results;
        }
    }

    internal sealed class OutputData : IOutputData
    {
        public List<(long Time, double Value)> Samples { get; } = new List<(long, double)>();

        public void Write(long timestamp, sbyte value) => this.Samples.Add((timestamp, value));

        public void Write(long timestamp, byte value) => this.Samples.Add((timestamp, value));

        public void Write(long timestamp, float value) => this.Samples.Add((timestamp, value));

        public void Write(long timestamp, int value) => this.Samples.Add((timestamp, value));

        public void Write(long timestamp, uint value) => this.Samples.Add((timestamp, value));

        public void Write(long timestamp, short value) => this.Samples.Add((timestamp, value));

        public void Write(long timestamp, ushort value) => this.Samples.Add((timestamp, value));

        public void Write(long timestamp, double value) => this.Samples.Add((timestamp, value));
    }

    /// <summary>An implementation whose code is an expression over the inputs and constants.</summary>
    internal interface ICodeImplementationDefinition
    {
        string FunctionCode { get; }
    }

    /// <summary>Evaluates function code through DynamicExpresso: inputs are named by their identifiers with other characters than letters, digits and '_' replaced by '_'.</summary>
    internal sealed class ExpressionEvaluator
    {
        private readonly DynamicExpresso.Lambda lambda;

        private ExpressionEvaluator(DynamicExpresso.Lambda lambda)
        {
            this.lambda = lambda;
        }

        public static string VariableName(string identifier)
        {
            var chars = identifier.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_').ToArray();
            var name = new string(chars);
            return char.IsDigit(name.FirstOrDefault()) ? "_" + name : name;
        }

        public static ExpressionEvaluator TryCreate(string code, IList<string> inputs, IDictionary<string, object> constants, out string error)
        {
            error = null;
            if (string.IsNullOrWhiteSpace(code))
            {
                error = "The function has no code.";
                return null;
            }

            try
            {
                var interpreter = new DynamicExpresso.Interpreter();
                foreach (var processor in FunctionsFactory.Processors)
                {
                    var method = typeof(Math).GetMethods().FirstOrDefault(m => m.Name == processor.Name && m.GetParameters().Length == processor.ArgumentCount && m.GetParameters().All(p => p.ParameterType == typeof(double)));
                    if (method != null)
                    {
                        interpreter.SetFunction(processor.Name, method.CreateDelegate(processor.ArgumentCount == 1 ? typeof(Func<double, double>) : typeof(Func<double, double, double>)));
                    }
                }

                foreach (var constant in constants.Where(c => c.Value is double))
                {
                    interpreter.SetVariable(VariableName(constant.Key), (double)constant.Value);
                }

                var parameters = inputs.Select(i => new DynamicExpresso.Parameter(VariableName(i), typeof(double))).ToArray();
                var expression = code.Trim().TrimEnd(';');
                if (expression.StartsWith("return ", StringComparison.Ordinal))
                {
                    expression = expression.Substring(7);
                }

                var lambda = interpreter.Parse(expression, typeof(double), parameters);
                return new ExpressionEvaluator(lambda);
            }
            catch (Exception exception)
            {
                error = exception.Message;
                return null;
            }
        }

        public double Evaluate(double[] inputs)
        {
            try
            {
                return Convert.ToDouble(this.lambda.Invoke(inputs.Cast<object>().ToArray()));
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }

    /// <summary>A definition stored as JSON.</summary>
    internal static class FunctionFile
    {
        public static string Write(IFunctionDefinition definition)
        {
            var document = new Dictionary<string, object>
            {
                ["InstanceIdentifier"] = definition.InstanceIdentifier,
                ["Name"] = definition.Name,
                ["FunctionMode"] = definition.FunctionMode.ToString(),
                ["ImplementationId"] = definition.ImplementationDefinition?.ImplementationId,
                ["FunctionCode"] = (definition.ImplementationDefinition as ICodeImplementationDefinition)?.FunctionCode,
                ["CalculationMode"] = definition.CalculationModeInfoDefinition?.Mode.ToString(),
                ["Frequency"] = definition.CalculationModeInfoDefinition?.Frequency,
                ["ExecutionStrategyId"] = definition.ExecutionStrategyDefinition?.ExecutionStrategyId,
                ["InputParameterIdentifiers"] = definition.InputParameterIdentifiers,
                ["OutputParameterDefinitions"] = definition.OutputParameterDefinitions,
                ["ProcessorInstanceDefinitions"] = definition.ProcessorInstanceDefinitions.Select(p => new { p.ProcessorUniqueIdentifier, p.InputParameterIdentifiers }),
                ["InterpolateBetweenSamples"] = definition.InterpolateBetweenSamples,
                ["JoinGapsAroundNull"] = definition.JoinGapsAroundNull,
                ["CalculateOverWholeSession"] = definition.CalculateOverWholeSession,
                ["StoreInSession"] = definition.StoreInSession,
                ["ShouldHide"] = definition.ShouldHide,
                ["RelativePath"] = definition.RelativePath
            };
            return JsonSerializer.Serialize(document, new JsonSerializerOptions { WriteIndented = true, DefaultIgnoreCondition = JsonIgnoreCondition.Never });
        }
    }
}

namespace MESL.SqlRace.Domain.Functions.Fdl
{
    using System;

    public static class FdlFunctionConstants
    {
        public static readonly Guid UniqueId = new Guid("f1d10000-0000-4000-8000-000000000001");
    }

    public interface IFdlFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        string FunctionCode { get; set; }
    }

    public class FdlFunctionImplementationDefinition : IFdlFunctionImplementationDefinition, ICodeImplementationDefinition
    {
        public string FunctionCode { get; set; }

        public Guid ImplementationId => FdlFunctionConstants.UniqueId;
    }

    public class FdlBuildError : IFunctionBuildError
    {
        public FdlBuildError(string errorText, bool isWarning = false)
        {
            this.ErrorText = errorText;
            this.IsWarning = isWarning;
        }

        public string ErrorText { get; }

        public bool IsWarning { get; }
    }
}

namespace MESL.SqlRace.Domain.Functions.CSharp
{
    using System;

    public static class CSharpFunctionConstants
    {
        public static readonly Guid UniqueId = new Guid("f1d10000-0000-4000-8000-000000000002");
    }

    public interface ICSharpFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        string FunctionCode { get; set; }
    }

    public class CSharpFunctionImplementationDefinition : ICSharpFunctionImplementationDefinition, ICodeImplementationDefinition
    {
        public string FunctionCode { get; set; }

        public Guid ImplementationId => CSharpFunctionConstants.UniqueId;
    }
}

namespace MESL.SqlRace.Domain.Functions.DotNet
{
    using System;

    public static class DotNetFunctionConstants
    {
        public static readonly Guid UniqueId = new Guid("f1d10000-0000-4000-8000-000000000003");
    }

    /// <summary>A function written in .NET: run once per calculation with all its input samples.</summary>
    public interface IDotNetFunction
    {
        string Name { get; }

        void Initialize(IFunctionManager functionManager);

        void Execute(IExecutionContext executionContext);
    }

    public class DotNetFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        public IDotNetFunction Function { get; set; }

        public Guid ImplementationId => DotNetFunctionConstants.UniqueId;
    }
}

namespace MESL.SqlRace.Domain.Functions.DotNetCompilation
{
    public class DotNetCompilationError : IFunctionBuildError
    {
        public DotNetCompilationError(string fileName, int line, int column, string errorNumber, string errorText, bool isWarning = false)
        {
            this.FileName = fileName;
            this.Line = line;
            this.Column = column;
            this.ErrorNumber = errorNumber;
            this.ErrorText = errorText;
            this.IsWarning = isWarning;
        }

        public string FileName { get; }

        public int Line { get; }

        public int Column { get; }

        public string ErrorNumber { get; }

        public string ErrorText { get; }

        public bool IsWarning { get; }
    }
}

namespace MESL.SqlRace.Domain
{
    using System.Collections.Generic;
    using System.Linq;
    using MESL.SqlRace.Domain.Functions;
    using MESL.SqlRace.Domain.Functions.Fdl;
    using FunctionMode = MESL.SqlRace.Functions.Interfaces.Enums.FunctionMode;

    /// <summary>An output of a built function, calculated from its inputs when read.</summary>
    public class FunctionParameter : ParameterBase
    {
        internal FunctionParameter(CompiledFunction function, int outputIndex)
            : base(function.Definition.OutputParameterDefinitions[outputIndex].Identifier,
                   function.Definition.OutputParameterDefinitions[outputIndex].Name,
                   function.Definition.OutputParameterDefinitions[outputIndex].Description)
        {
            var output = function.Definition.OutputParameterDefinitions[outputIndex];
            this.Function = function;
            this.OutputIndex = outputIndex;
            this.ParameterType = ParameterType.Function;
            this.ApplicationName = output.ApplicationName;
            this.Unit = output.Units;
            this.FormatOverride = output.FormatOverride ?? output.Format;
            this.ConversionFunctionName = output.ConversionFunctionName;
            this.ShowInBrowser = output.ShowInBrowser && !function.Definition.ShouldHide;
            this.WarningMaximumValue = output.WarningMaximumValue;
            this.WarningMinimumValue = output.WarningMinimumValue;
            this.MaximumValue = double.TryParse(output.MaximumValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var max) ? max : 0;
            this.MinimumValue = double.TryParse(output.MinimumValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var min) ? min : 0;
        }

        internal CompiledFunction Function { get; }

        internal int OutputIndex { get; }

        public override bool CanRecalculate => true;

        public bool IsFdlFunction => this.Function.Definition.ImplementationDefinition is IFdlFunctionImplementationDefinition;

        public string FdlFunctionCode => (this.Function.Definition.ImplementationDefinition as IFdlFunctionImplementationDefinition)?.FunctionCode;

        public override Series GetSeries(Session session)
        {
            var outputs = this.Function.Calculate(session);
            return this.OutputIndex < outputs.Count ? outputs[this.OutputIndex] : Series.Empty;
        }
    }

    /// <summary>A parameter defined by an expression over other parameters of its session.</summary>
    public class VirtualParameter : ParameterBase
    {
        public VirtualParameter(string identifier, string name, string description, string functionCode, IList<string> inputParameterIdentifiers, FunctionMode languageType = FunctionMode.Fdl)
            : base(identifier, name, description)
        {
            this.FunctionCode = functionCode;
            this.InputParameterIdentifiers = inputParameterIdentifiers ?? new List<string>();
            this.LanguageType = languageType;
        }

        public string FunctionCode { get; }

        public FunctionMode LanguageType { get; }

        public IList<string> InputParameterIdentifiers { get; }

        public override Series GetSeries(Session session)
        {
            var evaluator = ExpressionEvaluator.TryCreate(this.FunctionCode, this.InputParameterIdentifiers, FunctionManagerFactory.Current.ConstantValues(), out _);
            if (evaluator == null)
            {
                return Series.Empty;
            }

            var inputs = this.InputParameterIdentifiers.Select(id => session.GetParameterOrDefault(id)?.GetSeries(session) ?? Series.Empty).ToList();
            var timestamps = inputs.SelectMany(s => s.Timestamps).Distinct().OrderBy(t => t).ToArray();
            var values = timestamps.Select(t => evaluator.Evaluate(inputs.Select(s => s.ValueAt(t, true).Value).ToArray())).ToArray();
            return new Series(timestamps, values);
        }
    }
}

namespace MESL.SqlRace.Domain.Functions.Processors.BestFit
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public readonly struct Point
    {
        public Point(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public class PolynomialFunction
    {
        public PolynomialFunction(double[] coefficients, double correlationCoefficient)
        {
            this.Coefficients = coefficients;
            this.CorrelationCoefficient = correlationCoefficient;
        }

        /// <summary>Coefficients from the constant term up.</summary>
        public double[] Coefficients { get; }

        public double CorrelationCoefficient { get; }

        public int Order => this.Coefficients.Length - 1;

        public double Evaluate(double x) => this.Coefficients.Select((c, i) => c * Math.Pow(x, i)).Sum();
    }

    public class PolyfitResult
    {
        public PolyfitResult(PolynomialFunction function, double goodnessOfFit)
        {
            this.Function = function;
            this.GoodnessOfFit = goodnessOfFit;
        }

        public PolynomialFunction Function { get; }

        /// <summary>The coefficient of determination (R²) of the fit.</summary>
        public double GoodnessOfFit { get; }
    }

    /// <summary>Least-squares polynomial fits.</summary>
    public class BestFitProcessor
    {
        public const int MaximumOrder = 5;

        public const double GoodnessAcceptability = 0.7;

        /// <summary>The lowest order whose fit reaches the acceptable goodness, else the best fit up to the maximum order.</summary>
        public PolyfitResult ComputeBestFit(IList<Point> samples)
        {
            PolyfitResult best = null;
            for (var order = 1; order <= MaximumOrder && order < samples.Count; order++)
            {
                var result = this.ComputeBestFit(samples, order);
                if (best == null || result.GoodnessOfFit > best.GoodnessOfFit)
                {
                    best = result;
                }

                if (result.GoodnessOfFit >= GoodnessAcceptability)
                {
                    return result;
                }
            }

            return best ?? this.ComputeBestFit(samples, 0);
        }

        public PolyfitResult ComputeBestFit(IList<Point> samples, int order)
        {
            var n = order + 1;
            if (samples.Count == 0)
            {
                return new PolyfitResult(new PolynomialFunction(new double[n], 0), 0);
            }

            var matrix = new double[n, n + 1];
            foreach (var p in samples)
            {
                for (var row = 0; row < n; row++)
                {
                    for (var column = 0; column < n; column++)
                    {
                        matrix[row, column] += Math.Pow(p.X, row + column);
                    }

                    matrix[row, n] += p.Y * Math.Pow(p.X, row);
                }
            }

            var coefficients = Solve(matrix, n);
            var function = new PolynomialFunction(coefficients, 0);
            var mean = samples.Average(p => p.Y);
            var total = samples.Sum(p => (p.Y - mean) * (p.Y - mean));
            var residual = samples.Sum(p => Math.Pow(p.Y - function.Evaluate(p.X), 2));
            var r2 = total == 0 ? (residual == 0 ? 1 : 0) : Math.Max(0, 1 - (residual / total));
            return new PolyfitResult(new PolynomialFunction(coefficients, Math.Sqrt(r2)), r2);
        }

        private static double[] Solve(double[,] m, int n)
        {
            for (var column = 0; column < n; column++)
            {
                var pivot = Enumerable.Range(column, n - column).OrderByDescending(r => Math.Abs(m[r, column])).First();
                for (var k = 0; k <= n; k++)
                {
                    (m[column, k], m[pivot, k]) = (m[pivot, k], m[column, k]);
                }

                if (Math.Abs(m[column, column]) < 1e-300)
                {
                    continue;
                }

                for (var row = 0; row < n; row++)
                {
                    if (row == column)
                    {
                        continue;
                    }

                    var factor = m[row, column] / m[column, column];
                    for (var k = column; k <= n; k++)
                    {
                        m[row, k] -= factor * m[column, k];
                    }
                }
            }

            return Enumerable.Range(0, n).Select(i => Math.Abs(m[i, i]) < 1e-300 ? 0 : m[i, n] / m[i, i]).ToArray();
        }
    }
}
