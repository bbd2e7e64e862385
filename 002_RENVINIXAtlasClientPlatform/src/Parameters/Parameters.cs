/*
 * Wraps data-layer parameter objects in the client API's display types. DisplayParameter and
 * DisplayParameterContainer forward most reads to their controller on each access rather than
 * copying values, so they follow later changes in the controller. The container lists its
 * parameters through the registry, which keeps one DisplayParameter per controller.
 * ConversionWrapper and SessionParameter forward to the data-layer conversion and parameter in the
 * same way. ParameterEventArgs carries a resolved parameter and container to event subscribers.
 */
#nullable enable

using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core;
using DataDataSource = RENVINIX.Atlas.Api.Data.DataSource;
using DataParameters = RENVINIX.Atlas.Api.Data.Parameters;
using DataRequest = RENVINIX.Atlas.Api.Data.Request;
using DataSessions = RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Client.Platform.Factories;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// Exposes a data-layer conversion through the client IConversion; IsTextConversion writes
    /// through to the wrapped instance, and the other members are read-only.
    /// </summary>
    internal sealed class ConversionWrapper : TypeWrapperBase<ConversionWrapper, IConversion, DataParameters.IConversion>, IConversion
    {
        public string FormatString => Instance.FormatString;
        public bool IsTextConversion { get => Instance.IsTextConversion; set => Instance.IsTextConversion = value; }
        public string Name => Instance.Name;
        public string Units => Instance.Units;

        /// <summary>
        /// Redeclared with new over the base statics; both only forward their arguments to the
        /// generic base implementation.
        /// </summary>
        public new static DataParameters.IConversion FromWrapper(IConversion instance)
        {
            return TypeWrapperBase<ConversionWrapper, IConversion, DataParameters.IConversion>.FromWrapper(instance);
        }

        public new static IConversion ToWrapper(DataParameters.IConversion instance, ref ConversionWrapper wrapper)
        {
            return TypeWrapperBase<ConversionWrapper, IConversion, DataParameters.IConversion>.ToWrapper(instance, ref wrapper);
        }
    }

    internal sealed class DisplayParameter : IDisplayParameter
    {
        public DisplayParameter(DataParameters.IParameterController parameterController)
        {
            ParameterController = parameterController;
            // Built once from the controller's Parameter at construction, so it keeps wrapping
            // that object even if the controller later returns a different one, while the other
            // members read the controller each time.
            SessionParameter = new SessionParameter(parameterController.Parameter);
        }

        public CompositeSessionKey CompositeSessionKey => ParameterController.CompositeSessionKey;
        /// <summary>
        /// conversionWrapper is passed by reference, so ToWrapper can read or assign the wrapper
        /// stored in this instance across calls.
        /// </summary>
        public IConversion Conversion => ConversionWrapper.ToWrapper(ParameterController.Conversion, ref conversionWrapper);
        /// <summary>
        /// Exposed as CursorPoint but read from the controller's Point.
        /// </summary>
        public long CursorPoint => ParameterController.Point;
        public string FormattedName => ParameterController.FormattedName;
        public string Identifier => ParameterController.Identifier;
        public Guid InstanceIdentifier => ParameterController.InstanceIdentifier;
        public bool IsAvailable => ParameterController.IsAvailable;
        public ISessionParameter SessionParameter { get; }
        public bool IsPrimary => ParameterController.IsPrimary;
        public string Name => ParameterController.Name;

        internal DataParameters.IParameterController ParameterController { get; }

        private ConversionWrapper conversionWrapper;
    }

    internal sealed class DisplayParameterContainer : IDisplayParameterContainer
    {
        public DisplayParameterContainer(DataParameters.IParameterSetController parameterSetController, IParameterInstanceRegistry parameterInstanceRegistry)
        {
            ParameterSetController = parameterSetController;

            this.parameterInstanceRegistry = parameterInstanceRegistry;
        }

        public AtlasColor Color => ParameterSetController.Color;
        public string Identifier => ParameterSetController.Identifier;
        public Guid InstanceIdentifier => ParameterSetController.InstanceIdentifier;
        public string Name => ParameterSetController.Name;
        /// <summary>
        /// Rebuilt on every read: a new list made from the controller's current
        /// ParameterControllers, with each entry taken from the registry's cache, so the entries
        /// stay the same instances while the list object changes.
        /// </summary>
        public IReadOnlyList<IDisplayParameter> Parameters => parameterInstanceRegistry.GetParameters(ParameterSetController.ParameterControllers);

        internal DataParameters.IParameterSetController ParameterSetController { get; }

        private readonly IParameterInstanceRegistry parameterInstanceRegistry;
    }

    public class ParameterEventArgs : EventArgs
    {
        public IDisplayParameter Parameter { get; }
        public IDisplayParameterContainer ParameterContainer { get; }

        /// <summary>
        /// The constructor is internal, so only this assembly creates these, as
        /// ClientParameterFactory does.
        /// </summary>
        internal ParameterEventArgs(IDisplayParameter parameter, IDisplayParameterContainer parameterContainer)
        {
            Parameter = parameter;
            ParameterContainer = parameterContainer;
        }
    }

    /// <summary>
    /// Read-only view over a data-layer parameter that forwards every property on each read.
    /// </summary>
    internal sealed class SessionParameter : ISessionParameter
    {
        public SessionParameter(DataParameters.IParameter parameter)
        {
            this.parameter = parameter;
        }

        public short BitShift => parameter.BitShift;
        public string BitShiftDirection => parameter.BitShiftDirection;
        public string ByteOrder => parameter.ByteOrder;
        public string DataBitMask => parameter.DataBitMask;
        public string DataSource => parameter.DataSource;
        public string DataType => parameter.DataType;
        public string Description => parameter.Description;
        public int DisplayIndex => parameter.DisplayIndex;
        public string ErrorBitMask => parameter.ErrorBitMask;
        public string FdlFunctionCode => parameter.FdlFunctionCode;
        public string FormatString => parameter.FormatString;
        /// <summary>
        /// Identifier is taken from the parameter's ShortIdentifier.
        /// </summary>
        public string Identifier => parameter.ShortIdentifier;
        public long Interval => parameter.Interval;
        public bool IsAvailable => parameter.IsAvailable;
        public bool IsFdlFunction => parameter.IsFdlFunction;
        public bool IsFunction => parameter.IsFunction;
        public bool IsSlowRow => parameter.IsSlowRow;

        public bool IsVirtual => parameter.IsVirtual;
        public double Maximum => parameter.Maximum;
        public double Minimum => parameter.Minimum;
        public string Name => parameter.Name;
        /// <summary>
        /// The flags are converted to the client type by ToClientApi on every read.
        /// </summary>
        public ParameterStateFlags ParameterStateFlags => parameter.ParameterStateFlags.ToClientApi();
        public string Units => parameter.Units;

        private readonly DataParameters.IParameter parameter;
    }
}
