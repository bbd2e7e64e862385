/*
 * Wraps a parameter controller as a client-facing IParameter. Every property except ParameterInfo
 * forwards to the controller on each read, so it reports the controller's current state rather
 * than a copy taken at construction.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Parameters;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    internal sealed class Parameter : IParameter
    {
        public Parameter(IParameterController parameterController)
        {
            this.ParameterController = parameterController;
            // Built once from the controller's parameter at construction, so later reads of
            // ParameterInfo keep using that same instance.
            this.ParameterInfo = new ParameterInfo(parameterController.Parameter);
        }

        public CompositeSessionKey CompositeSessionKey => this.ParameterController.CompositeSessionKey;

        public IConversion Conversion => this.ParameterController.Conversion;

        /// <summary>
        /// Exposed under a different name: this is the controller's Point.
        /// </summary>
        public long CursorPoint => this.ParameterController.Point;

        public string FormattedName => this.ParameterController.FormattedName;

        public string Identifier => ParameterController.Identifier;

        public Guid InstanceIdentifier => ParameterController.InstanceIdentifier;

        public bool IsPrimary => ParameterController.IsPrimary;

        public string Name => ParameterController.Name;

        internal IParameterController ParameterController { get;}

        public IParameterInfo ParameterInfo { get; }
    }
}
