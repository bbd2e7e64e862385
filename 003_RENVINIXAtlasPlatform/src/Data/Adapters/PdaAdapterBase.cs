/*
 * Base for PDA adapters. It combines the disposal tracking of DisposableBase with the state flags
 * of IPdaAdapter. Derived classes set IsInvalidated and ParameterIdentifier through protected
 * setters, while RequireCacheClearance can be set by any caller.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Base class for a UDP PDA adapter.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class PdaAdapterBase: DisposableBase, IPdaAdapter
    {
        #region Properties

        /// <summary>
        /// Hides the inherited member with a public one that returns the base value unchanged, so
        /// the disposal state is visible through this type.
        /// </summary>
        public bool IsDisposed => base.IsDisposed;

        #region IPdaAdapter Members

        /// <inheritdoc cref="IPdaAdapter.IsInvalidated" />
        public bool IsInvalidated { get; protected set; }

        /// <inheritdoc cref="IPdaAdapter.ParameterIdentifier" />
        public string ParameterIdentifier { get; protected set; }

        /// <inheritdoc cref="IPdaAdapter.RequireCacheClearance" />
        public bool RequireCacheClearance { get; set; }

        #endregion

        #endregion
    }
}
