namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using System;

    using MESL.SqlRace.Domain.Functions;
    using MESL.SqlRace.Domain.Functions.DotNet;

    /// <summary>
    /// Implementation of <see cref="IDotNetFunction"/>
    /// </summary>
    /// <remarks>
    /// This class should be entirely used to pass function execution along to implementing classes.
    /// It wraps <see cref="Internal"/> and forwards calls to it when executing (after first setting
    /// the Internal property of the held <see cref="ExecutionContext"/> to the current execution context).
    /// </remarks>
    [Serializable]
    internal sealed class SqlRaceDotNetFunction : IDotNetFunction
    {
        /// <summary>
        /// Holder for <see cref="Internal"/>.
        /// </summary>
        [NonSerialized]
        private RENVINIX.Atlas.Api.Data.Functions.IDotNetFunction dotNetFunction;

        /// <summary>
        /// Holder for the current <see cref="ExecutionContext"/>.
        /// </summary>
        [NonSerialized]
        private ExecutionContext executionContext = new ExecutionContext();

        /// <summary>
        /// Set by the caller after construction; while null, Execute does nothing and Name throws.
        /// </summary>
        public RENVINIX.Atlas.Api.Data.Functions.IDotNetFunction Internal
        {
            get => this.dotNetFunction;
            set => this.dotNetFunction = value;
        }

        /// <summary>
        /// Name of the function.
        /// </summary>
        /// <remarks>This value will be used in such places as logging.</remarks>
        public string Name => this.Internal.Name;

        /// <inheritdoc/>
        public void Initialize( IFunctionManager functionManager )
        {
        }

        /// <summary>
        /// The engine context is swapped into the single held wrapper before each call, so the
        /// wrapper always shows the current execution's context.
        /// </summary>
        public void Execute( IExecutionContext sqlRaceExecutionContext )
        {
            if ( this.executionContext == null )
            {
                this.executionContext = new ExecutionContext();
            }

            this.executionContext.Internal = sqlRaceExecutionContext;
            
            this.Internal?.Execute( this.executionContext );
        }
    }
}
