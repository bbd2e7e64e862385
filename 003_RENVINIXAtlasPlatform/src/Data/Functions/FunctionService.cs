/*
 * Adapts a SqlRace function manager to the platform's function service, converting definitions and
 * results with ToWrapper, ToInternal and ToDto at every boundary. The constructor creates the
 * manager and a processor reference provider from adapters, subscribes to BuildFunction and
 * BuildAllFunctions signals on the bus, and attaches handlers to the manager's add, modify, remove
 * and rename events. Those manager events are re-raised from this service with only the
 * definition's instance id. Constant events come from comparing the constant count before and
 * after each change. Builds and removals also publish signals on the bus, while saves raise
 * FunctionSaved. Disposal ends the signal subscriptions and then detaches the manager handlers.
 */
namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Text;

    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Api.Core.Signals;
    using RENVINIX.Atlas.Api.Core.System;
    using RENVINIX.Atlas.Api.Data.Functions;
    using RENVINIX.Atlas.Api.Extensions;
    using RENVINIX.Atlas.Api.Signals;
    using RENVINIX.Atlas.Api.Status;
    using RENVINIX.Atlas.Platform.Data.Signals;
    using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

    using MESL.SqlRace.Domain.Functions;
    using IConstantDefinition = RENVINIX.Atlas.Api.Data.Functions.IConstantDefinition;
    using IFunctionDefinition = RENVINIX.Atlas.Api.Data.Functions.IFunctionDefinition;

    internal sealed class FunctionService : DisposableBase, IFunctionService
    {
        private readonly IFunctionManager                                functionManager;
        private readonly ILogger                                         logger;
        private readonly IProcessorReferenceProvider                     processorReferenceProvider;
        private readonly ISignalBus                                      signalBus;
        /// <summary>
        /// Holds the two signal subscriptions made in the constructor, so OnDisposeManagedResources
        /// can end both with one Dispose call.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public FunctionService( ILogger         logger,
                                ISignalBus      signalBus,
                                IFunctionManagerFactoryAdapter functionManagerFactoryAdapter,
                                IFunctionFactoryAdapter functionFactoryAdapter )
        {
            this.logger = logger;
            this.signalBus = signalBus;

            this.functionManager = functionManagerFactoryAdapter.Create();
            this.processorReferenceProvider = functionFactoryAdapter.CreateProcessorReferenceProvider();

            // A BuildFunction signal carries a function name and new code;
            // HandleBuildFunctionSignal applies the code and rebuilds only when the named function
            // exists.
            this.disposables.Add(this.signalBus.Subscribe<BuildFunction>(this.HandleBuildFunctionSignal));
            this.disposables.Add(this.signalBus.Subscribe<BuildAllFunctions>(this.HandleBuildAllFunctions));

            // This must stay paired with UnregisterEventHandlers in OnDisposeManagedResources, or
            // the manager keeps references to this service after disposal.
            this.RegisterEventHandlers();
        }

        public event EventHandler<ConstantEventArgs> ConstantAdded;
        public event EventHandler<ConstantEventArgs> ConstantRemoved;
        public event EventHandler<ConstantEventArgs> ConstantReplaced;

        #region Events
        public event EventHandler<FunctionEventArgs>       FunctionAdded;
        public event EventHandler<FunctionEventArgs>       FunctionModified;
        public event EventHandler<FunctionEventArgs>       FunctionRemoved;
        public event EventHandler<FunctionEventArgs>       FunctionRenamed;

        public event EventHandler<FunctionSavedEventArgs>  FunctionSaved;
        #endregion

        #region Properties
        /// <summary>
        /// Each read builds a new list of wrappers over the manager's current constants. Counting
        /// this property twice therefore compares two separate snapshots, which is how the constant
        /// events are detected.
        /// </summary>
        public IEnumerable<IConstantDefinition> ConstantDefinitions => this.functionManager.ConstantDefinitions.Select(c => c.ToWrapper()).ToList();
        /// <summary>
        /// Each read creates fresh wrappers. The Update methods change the wrapper they look up and
        /// then pass it to Save, which converts it back with ToInternal.
        /// </summary>
        public IEnumerable<IFunctionDefinition> FunctionDefinitions => this.functionManager.FunctionDefinitions.Select(f => f.ToWrapper()).ToList();
        #endregion Properties

        public void AddConstantDefinition( IConstantDefinition constantDefinition )
        {
            // The snapshot is taken before the add, so the count and any same-named constant
            // describe the state prior to the change.
            IList<IConstantDefinition> constantDefinitions = this.ConstantDefinitions.ToList();
            var initialCount = constantDefinitions.Count();

            var sameName = constantDefinitions.FirstOrDefault( x => x.Name == constantDefinition.Name );

            functionManager.AddConstantDefinition( constantDefinition.ToInternal() );

            // Example: with 3 constants, adding a new name leaves 4, so ConstantAdded fires. If
            // the manager replaces an existing name, the count stays 3 and sameName is non-null,
            // so ConstantReplaced fires. If the count is unchanged and no name matched, no event
            // fires.
            if( this.ConstantDefinitions.Count() != initialCount )
            {
                this.ConstantAdded?.Invoke( this, new ConstantEventArgs( constantDefinition.Name ) );
            }
            else if( sameName != null )
            {
                this.ConstantReplaced?.Invoke( this, new ConstantEventArgs( constantDefinition.Name ) );
            }
        }

        public void BuildAllFunctions()
        {
            this.signalBus.SendStatusMessage("Building all functions...");         
            // This iterates the manager's definitions directly. Each one goes through
            // BuildFunction, so every function also sends its own FunctionBuilt signal.
            foreach( var functionDefinition in this.functionManager.FunctionDefinitions )
            {
                var results = this.BuildFunction( functionDefinition.ToWrapper() );

                if( results.Errors.Any() )
                {
                    // Only the first entry of Errors is shown, so a function with several errors
                    // produces one status message.
                    this.signalBus.SendStatusMessage( $"Error building function {functionDefinition.Name} : {results.Errors.First().ErrorText}", StatusMessageState.Error );
                }
                else
                {
                    this.signalBus.SendStatusMessage( $"Function {functionDefinition.Name} built successfully." );
                }
            }
        }


        public IFunctionBuildResults BuildFunction(IFunctionDefinition functionDefinition)
        {
            this.logger.Trace( "Building function {0}({1})",
                               functionDefinition.Name,
                               functionDefinition.InstanceIdentifier );

            var buildResults = this.functionManager.Build( functionDefinition.ToInternal() );

            // FunctionBuilt is sent after every Build call, whether or not the results contain
            // errors.
            this.signalBus.Send(new FunctionBuilt( functionDefinition ));

            return buildResults.ToDto();
        }

        public IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId)
        {
            return this.functionManager.CreateFunctionDefinition( functionBuilderId ).ToWrapper();
        }

        public IFunctionDefinition CreateFunctionDefinition( Guid functionBuilderId,
                                                             FunctionMode functionMode,
                                                             ICalculationModeInfoDefinition calculationModeInfoDefinition )
        {
            return this.functionManager.CreateFunctionDefinition( functionBuilderId,
                                                                  functionMode.ToDto(),
                                                                  calculationModeInfoDefinition.ToInternal() ).ToWrapper();
        }

        /// <summary>
        /// Produces a build report for display. Each entry is followed by a newline and a count,
        /// and a summary line closes the report.
        /// </summary>
        public string FormatBuildResults(IFunctionBuildResults buildResults)
        {
            var stringBuilder = new StringBuilder();

            int numberOfErrors = 0;
            int numberOfWarnings = 0;

            foreach( var errorOrWarning in buildResults.ErrorsAndWarnings )
            {
                // A .NET error becomes "number: text (line,column)" with one line end. Other
                // entries go through AppendLine and then get the extra AppendLine below, which
                // leaves a blank line after them. Example: error E1 "x" at (3,5) plus warning "w"
                // gives "E1: x (3,5)", then "w" and an empty line, then "Build failed, 1 errors, 1
                // warnings".
                if( errorOrWarning is DotNetCompilationError dotNetError )
                {
                    stringBuilder.AppendFormat( "{0}: {1} ({2},{3})",
                                                dotNetError.ErrorNumber,
                                                dotNetError.ErrorText,
                                                dotNetError.Line,
                                                dotNetError.Column );
                }
                else
                {
                    stringBuilder.AppendLine( errorOrWarning.ErrorText );
                }

                stringBuilder.AppendLine();

                // Any entry with IsWarning false counts as an error. Success in the summary
                // depends only on the error count, so warnings alone still report "succeeded".
                if( errorOrWarning.IsWarning )
                {
                    numberOfWarnings++;
                }
                else
                {
                    numberOfErrors++;
                }
            }

            stringBuilder.AppendFormat( "============ Build {0}, {1} errors, {2} warnings ============",
                                        numberOfErrors == 0 ? "succeeded" : "failed",
                                        numberOfErrors,
                                        numberOfWarnings );

            return stringBuilder.ToString();
        }

        public IFunctionDefinition GetFunctionDefinition(Guid instanceIdentifier)
        {
            var functionDefinition = this.functionManager.GetFunctionDefinition( instanceIdentifier );
            
            // A null from the manager is returned as null rather than being passed to ToWrapper.
            if (functionDefinition == null)
            {
                return null;
            }

            return functionDefinition.ToWrapper();
        }

        public IReadOnlyList<IProcessorReference> GetProcessorReferences()
        {
            // Each call wraps the provider's results into a new list.
            return this.processorReferenceProvider.GetProcessorReferences().Select(p => p.ToWrapper()).ToList();
        }

        /// <inheritdoc/>
        public void RemoveConstantDefinition( string constantName )
        {
            // This uses the same count comparison as AddConstantDefinition. Removing a name that
            // does not exist leaves the count unchanged, so ConstantRemoved is not raised.
            var initialCount = this.ConstantDefinitions.Count();

            this.functionManager.RemoveConstantDefinition( constantName );

            if( this.ConstantDefinitions.Count() != initialCount )
            {
                this.ConstantRemoved?.Invoke( this, new ConstantEventArgs( constantName ) );
            }
        }

        public void RemoveFunction( IFunctionDefinition functionDefinition )
        {
            this.functionManager.Remove( functionDefinition.ToInternal() );

            // This bus signal is separate from the manager's FunctionRemoved event, which
            // OnFunctionRemoved forwards as this service's FunctionRemoved event.
            this.signalBus.Send(new FunctionRemoved( functionDefinition ));
        }

        public void Save( IFunctionDefinition functionDefinition )
        {
            this.functionManager.Save( functionDefinition.ToInternal() );

            // FunctionSaved is raised here after the manager call, not from a manager event.
            this.FunctionSaved?.Invoke( this, new FunctionSavedEventArgs( functionDefinition ) );
        }

        public void UpdateFunctionDefinitionDisplayMaximum(string functionName, double newMaximum)
        {
            // The exact, case-sensitive name match takes the first definition found; an unknown
            // name makes the method do nothing.
            IFunctionDefinition functionDefinition = this.FunctionDefinitions.FirstOrDefault(f => f.Name == functionName);

            if (functionDefinition != null)
            {
                // First() throws InvalidOperationException when the definition has no output
                // parameters. The invariant culture keeps 1.5 as "1.5" in every locale, not "1,5".
                functionDefinition.OutputParameterDefinitions.First().MaximumValue = newMaximum.ToString(CultureInfo.InvariantCulture);
                this.Save(functionDefinition);
            }
        }

        public void UpdateFunctionDefinitionDisplayMinimum(string functionName, double newMinimum)
        {
            IFunctionDefinition functionDefinition = this.FunctionDefinitions.FirstOrDefault(f => f.Name == functionName);

            if (functionDefinition != null)
            {
                // This has the same conversion and First() rule as the display maximum.
                functionDefinition.OutputParameterDefinitions.First().MinimumValue = newMinimum.ToString(CultureInfo.InvariantCulture);
                this.Save(functionDefinition);
            }
        }

        public void UpdateFunctionDefinitionFormatString(string functionName, string newFormat)
        {
            IFunctionDefinition functionDefinition = this.FunctionDefinitions.FirstOrDefault(f => f.Name == functionName);

            if (functionDefinition != null)
            {
                // The format is stored exactly as given, including null.
                functionDefinition.OutputParameterDefinitions.First().FormatOverride = newFormat;
                this.Save(functionDefinition);
            }
        }

        public void UpdateFunctionDefinitionWarningMaximum(string functionName, double newMaximum)
        {
            IFunctionDefinition functionDefinition = this.FunctionDefinitions.FirstOrDefault(f => f.Name == functionName);

            if (functionDefinition != null)
            {
                // Warning limits are stored as doubles, unlike the display limits above, which are
                // stored as strings.
                functionDefinition.OutputParameterDefinitions.First().WarningMaximumValue = newMaximum;
                this.Save(functionDefinition);
            }
        }

        public void UpdateFunctionDefinitionWarningMinimum(string functionName, double newMinimum)
        {
            IFunctionDefinition functionDefinition = this.FunctionDefinitions.FirstOrDefault(f => f.Name == functionName);

            if (functionDefinition != null)
            {
                functionDefinition.OutputParameterDefinitions.First().WarningMinimumValue = newMinimum;
                this.Save(functionDefinition);
            }
        }

        public IFunctionValidationResults Validate( IFunctionDefinition functionDefinition )
        {
            return this.functionManager.Validate( functionDefinition.ToInternal() ).ToDto();
        }

        public void HandleBuildFunctionSignal(BuildFunction functionToBuild)
        {
            IFunctionDefinition functionDefinition = this.FunctionDefinitions.FirstOrDefault(f => f.Name == functionToBuild.Data.FunctionName);

            // The function is rebuilt only when its implementation is FDL. A missing name or
            // another implementation type is ignored without any message.
            if (functionDefinition?.ImplementationDefinition is IFdlFunctionImplementationDefinition fdlImplementation)
            {
                // The new code is set on the looked-up wrapper, which is then built. It is not
                // saved here.
                fdlImplementation.FunctionCode = functionToBuild.Data.FunctionCode;

                BuildFunction(functionDefinition);
            }
        }

        /// <inheritdoc/>
        protected override void OnDisposeManagedResources()
        {
            // Signal subscriptions end first, then the manager handlers are detached.
            this.disposables.Dispose();
            this.UnregisterEventHandlers();
        }

        private void HandleBuildAllFunctions(BuildAllFunctions buildAllFunctionsSignal)
        {
            // The signal's content is ignored; any BuildAllFunctions signal rebuilds every
            // function.
            this.BuildAllFunctions();
        }

        private void OnFunctionAdded( object sender, FunctionAddedEventArgs e )
        {
            // The forwarded event keeps only the instance id from the manager's arguments, and
            // this service becomes the sender.
            this.FunctionAdded?.Invoke( this, new FunctionEventArgs( e.FunctionDefinitionInstanceId ) );
        }

        private void OnFunctionModified( object sender, FunctionModifiedEventArgs e )
        {
            this.FunctionModified?.Invoke( this, new FunctionEventArgs( e.FunctionDefinitionInstanceId ) );
        }

        private void OnFunctionRemoved( object sender, FunctionRemovedEventArgs e )
        {
            this.FunctionRemoved?.Invoke( this, new FunctionEventArgs( e.FunctionDefinitionInstanceId ) );
        }

        private void OnFunctionRenamed( object sender, FunctionRenamedEventArgs e )
        {
            this.FunctionRenamed?.Invoke( this, new FunctionEventArgs( e.FunctionDefinitionInstanceId ) );
        }

        private void RegisterEventHandlers()
        {
            this.functionManager.FunctionAdded += this.OnFunctionAdded;
            this.functionManager.FunctionRemoved += this.OnFunctionRemoved;
            this.functionManager.FunctionRenamed += this.OnFunctionRenamed;
            this.functionManager.FunctionModified += this.OnFunctionModified;
        }

        private void UnregisterEventHandlers()
        {
            this.functionManager.FunctionAdded -= this.OnFunctionAdded;
            this.functionManager.FunctionRemoved -= this.OnFunctionRemoved;
            this.functionManager.FunctionRenamed -= this.OnFunctionRenamed;
            this.functionManager.FunctionModified -= this.OnFunctionModified;
        }
    }
}
