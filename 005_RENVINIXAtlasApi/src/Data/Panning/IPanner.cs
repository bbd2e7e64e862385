/*
 * Defines a controller that moves a clock time through a session by dragging, playing at an
 * optional rate, pausing, rewinding, forwarding or skipping to either end, and exposes a
 * StateChanged event for its state. SetSession swaps the session, and Drag, both Play overloads,
 * ForwardSession, RewindSession and both skip methods take an x-axis mapping instance.
 */
using System;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Data.Panning
{
    public interface IPanner
    {
        event EventHandler<PannerStateChangedEventArgs> StateChanged;

        long ClockTime { get; set; }

        long DisplayRangeDuration { get; }

        Guid Guid { get; }

        void Drag(long delta, IXAxisMappingInstance xAxisMappingInstance);

        void Enabled(bool enabled);

        /// <summary>
        /// Returns a long, unlike the void movement calls.
        /// </summary>
        long ForwardSession(IXAxisMappingInstance xAxisMappingInstance);

        bool IsPaused();

        double PanningRate();

        void Pause();

        void Play(double rate, IXAxisMappingInstance xAxisMappingInstance);

        void Play(IXAxisMappingInstance xAxisMappingInstance);

        void Reset();

        long RewindSession(IXAxisMappingInstance xAxisMappingInstance);

        void SetSession(ICompositeSessionController newSessionController);

        void SkipToSessionEnd(IXAxisMappingInstance xAxisMappingInstance);

        void SkipToSessionStart(IXAxisMappingInstance xAxisMappingInstance);

        PanningState State();
    }
}
