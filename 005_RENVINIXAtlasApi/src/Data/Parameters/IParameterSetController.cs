/*
 * Manages the parameter controllers of one parameter set across composite sessions, tracking which
 * are available and holding shared settings such as Start, End, Point, SampleCount, axis mapping
 * and color. Adding, removing and clearing controllers have events, with separate ...ing and ...ed
 * events for removal and clearing. Refresh and RefreshSampleData return a Guid, while
 * RefreshAsync, RefreshSampleDataAsync and RefreshPartialAsync take a task id and return nothing,
 * beside RefreshCompleted and RefreshSampleDataCompleted events that carry
 * AsyncCompletedEventArgs. PauseDataRetrieval and ResumeDataRetrieval appear here as on
 * IParameterController.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterSetController : IDisposable
    {
        event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerClearing;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoving;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerUnderlyingDataSourceChanged;

        event EventHandler<AsyncCompletedEventArgs> RefreshCompleted;

        event EventHandler<AsyncCompletedEventArgs> RefreshSampleDataCompleted;

        event EventHandler<ParameterControllerEventArgs> WeightedStatisticsChanged;

        event EventHandler<ParameterControllerEventArgs> IsDifferenceChanged;

        string ApplicationName { get; }

        bool AreAnyUnderlyingParametersAvailable { get; }

        bool AreUnderlyingParametersAvailable { get; }

        /// <summary>
        /// An IList, while ParameterControllers is an IReadOnlyList, so this list's type permits
        /// Add and Remove.
        /// </summary>
        IList<IParameterController> AvailableParameterControllers { get; }

        double AxisInterval { get; set; }

        IXAxisMappingInstance AxisMappingInstance { get; set; }

        AtlasColor Color { get; set; }

        string DisplayName { get; }

        long End { get; set; }

        string Identifier { get; }

        bool IsMapped { get; }

        Guid InstanceIdentifier { get; }

        bool IsAtLeastOneParameterAvailable { get; }

        bool IsAvailable { get; }

        bool IsBackgroundParameter { get; set; }

        bool IsSelected { get; set; }

        ParameterSetModel Model { get; set; }

        string Name { get; }

        IReadOnlyList<IParameterController> ParameterControllers { get; }

        long Point { get; set; }

        /// <summary>
        /// Primary and FirstAvailableParameterController are separate read-only picks from the
        /// controllers.
        /// </summary>
        IParameterController Primary { get; }

        IParameterController FirstAvailableParameterController { get; }

        int SampleCount { get; set; }

        bool ShowInBrowser { get; }

        long Start { get; set; }

        /// <summary>
        /// Both add methods take the composite session controllers together with the new
        /// controller; the FromModel variant has the same signature.
        /// </summary>
        void AddParameterController(IParameterController parameterController, IReadOnlyList<ICompositeSessionController> compositeSessionControllers);

        void AddParameterControllerFromModel(IParameterController parameterController, IReadOnlyList<ICompositeSessionController> compositeSessionControllers);

        ParameterSynchronizationType CheckCurrentParameterSynchronization();

        ParameterSynchronizationType CheckParameterSynchronization(IParameter parameter);

        /// <summary>
        /// Clears by the controller's instance identifier, while the next method clears by
        /// composite session.
        /// </summary>
        void ClearUnderlyingParameterFromParameterController(Guid instanceIdentifier);

        void ClearUnderlyingParameterFromParameterControllerForSession(CompositeSessionKey compositeSessionKey);

        void DisposeParameters();

        int GetParameterControllerIndexForSession(CompositeSessionKey compositeSessionKey);

        void PauseDataRetrieval();

        /// <summary>
        /// flags defaults to DataRequestFlags.None and requestId to default(Guid), which is
        /// Guid.Empty.
        /// </summary>
        Guid Refresh(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags = DataRequestFlags.None, Guid requestId = default);

        /// <summary>
        /// taskId is an object here and in RefreshSampleDataAsync, but a Guid in
        /// RefreshPartialAsync.
        /// </summary>
        void RefreshAsync(
            CompositeSessionContainerKey containerSessionKey,
            bool isLive,
            DataRequestFlags flags,
            object taskId);

        Guid RefreshSampleData(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags);

        /// <summary>
        /// useRelativeTimes is false when omitted, the same name as the flag on the container
        /// adapter's GetNextSamples.
        /// </summary>
        void RefreshSampleDataAsync(
            CompositeSessionContainerKey containerSessionKey,
            bool isLive,
            DataRequestFlags flags,
            object taskId,
            bool useRelativeTimes = false);

        void RemoveColor();

        void RemoveParameterController(Guid instanceIdentifier);

        void ResumeDataRetrieval();

        /// <summary>
        /// Follows the Try pattern: the bool tells whether a controller was produced in the out
        /// argument.
        /// </summary>
        bool TrySynchroniseParameter(IParameter parameter, out IParameterController parameterController);

        string GetAvailableParameterIdentifierList();

        /// <summary>
        /// Unlike RefreshAsync, takes an explicit start, end, sample count and sampleToAdvance
        /// alongside the container key.
        /// </summary>
        void RefreshPartialAsync(
            long start,
            long end,
            int sampleCount,
            int sampleToAdvance,
            CompositeSessionContainerKey containerSessionKey,
            bool isLive,
            DataRequestFlags flags,
            Guid taskId);
    }
}
