/*
 * Drives timeline panning for one composite session by keeping a clock time in nanoseconds. A 60
 * Hz timer advances the clock while Playing, scaled by the panning rate, or while Live, in real
 * time following the session end. On each change, Update maps the clock through the selected
 * x-axis mapping to a new display range and cursor point and pushes both back to the session
 * controller. SetSession subscribes to the controller's start, end, timebase, point and state
 * events, which refresh the cached bounds and display range; Reset and disposal detach them. Only
 * Live and Playing switch the timer on, and the Reset state blocks playback and seeking.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Panning;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Timers;
using ITimer = RENVINIX.Atlas.Api.Timers.ITimer;
using System;
using System.Collections.Generic;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Data.Panning
{
  internal sealed class Panner : DisposableBase, IPanner
  {
    private readonly IDefaultXAxisMappingProvider defaultXAxisMappingProvider;
    private readonly ILogger logger;
    private readonly IShutdownProcessRegistry shutdownProcessRegistry;

    /// <summary>
    /// Runs only in the Live and Playing states, as switched in SetState.
    /// </summary>
    private readonly ITimer updateTimer;

    /// <summary>
    /// Guards the session-end sync flags, which both the timer tick and the end-time event read and
    /// set.
    /// </summary>
    private readonly object easingLock = new object();
    /// <summary>
    /// Speed multipliers indexed by rateIndex; a negative index selects the same magnitude played
    /// backwards.
    /// </summary>
    private readonly List<int> rateValues = new List<int> { 1, 2, 4, 8, 16, 32, 64, 128 };
    private readonly object resetLock = new object();

    /// <summary>
    /// Playhead in nanoseconds; its distance past DisplayRangeEnd tells Update how far the view
    /// must move.
    /// </summary>
    private long clockTime;
    private ICompositeSessionController compositeSessionController;
    /// <summary>
    /// Axis distance between the cursor point and the display end, kept so the cursor holds its
    /// place in the view during playback.
    /// </summary>
    private long datapointOffset;
    /// <summary>
    /// Display end captured when a drag begins, so each Drag delta is measured from the start of
    /// the drag.
    /// </summary>
    private long dragOrigin;
    private bool isSessionLive;
    /// <summary>
    /// Speed multiplier for Playing; switching to Paused, Seek or Reset sets it back to 1.
    /// </summary>
    private double panningRate;
    private PanningState panningState;
    private int rateIndex;
    private IXAxisMappingInstance selectedXAxisMapping;
    /// <summary>
    /// Live sync flags, both cleared on every state change: in-progress is set when the first Live
    /// tick snaps the clock to the session end, and in-sync is set once an end-time event has
    /// realigned the clock.
    /// </summary>
    private bool sessionEndTimeIsInSync;
    private bool sessionEndTimeSyncIsInProgress;
    private long sessionStartTimeNs;

    public event EventHandler<PannerStateChangedEventArgs> StateChanged;

    public const long TimerIntervalHz = 60;

    public Panner(ITimerFactory timerfactory,
                  IShutdownProcessRegistry shutdownProcessRegistry,
                  IDefaultXAxisMappingProvider defaultXAxisMappingProvider,
                  ILogger logger)
    {
      Guid = Guid.NewGuid();
      this.defaultXAxisMappingProvider = defaultXAxisMappingProvider;
      this.logger = logger;

      this.shutdownProcessRegistry = shutdownProcessRegistry;
      // Registers DisablePanning under this panner's Guid so a shutdown puts the panner into the
      // Reset state; disposal unregisters it.
      this.shutdownProcessRegistry.Register(Guid, DisablePanning);

      // The interval is one sixtieth of a second, expressed in nanoseconds.
      this.updateTimer = timerfactory.Create(TimeSpan.FromSeconds(1 / (double)TimerIntervalHz).ToNanoseconds(), false);
      this.updateTimer.Elapsed += CurrentTimeInvalidated;

      // Requests Paused; SetState does nothing if panningState already holds that value.
      SetState(PanningState.Paused);
    }

    public long ClockTime {
      get => this.clockTime;
      set {
        // Below session start plus one display width, a non-Live panner goes to that point (or to
        // the session end if that comes sooner) and pauses. Example with start 0, width 10 s, end
        // 100 s: setting 5 s while seeking gives 10 s and Paused, and setting 120 s gives 100 s.
        if (value < this.sessionStartTimeNs + this.DisplayRangeDuration) {
          if (this.panningState != PanningState.Live) {
            this.clockTime = Math.Min(this.sessionStartTimeNs + this.DisplayRangeDuration,
                this.SessionEndTimeNs);
            this.Pause();
          }
          else {
            // In Live the clock may sit inside the first display width, down to the session start.
            if (value < this.sessionStartTimeNs) {
              this.clockTime = this.sessionStartTimeNs;
              return;
            }

            this.clockTime = Math.Min(value, this.SessionEndTimeNs);
          }
        }
        else if (value > this.SessionEndTimeNs) {
          this.clockTime = this.SessionEndTimeNs;
          if (this.panningState != PanningState.Live) {
            this.Pause();
          }
        }
        else {
          this.clockTime = value;
        }
      }
    }

    /// <summary>
    /// Width of the visible range in nanoseconds, taken from the controller's timebase length.
    /// </summary>
    public long DisplayRangeDuration { get; private set; }

    public long DisplayRangeEnd { get; private set; }
    public long DisplayRangeStart { get; private set; }
    public Guid Guid { get; private set; }
    public bool IsInitialised { get; private set; }
    public long PointValue { get; private set; }
    public long SessionEndTimeNs { get; private set; }

    public void Drag(long delta, IXAxisMappingInstance xAxisMappingInstance)
    {
      if (this.panningState == PanningState.Reset || !this.IsSessionValidWithTimebase())
        return;

      // Only the first Drag of a sequence records the origin; later calls made while still in Seek
      // keep it.
      if (this.panningState != PanningState.Seek)
      {
        this.dragOrigin = this.DisplayRangeEnd;
      }

      // Moves the clock by the part of the delta not yet applied. Example: with origin 50 s, a
      // first delta of 2 s moves the clock 2 s and the display end becomes 52 s; a next delta of 3
      // s then moves it 50 + 3 − 52 = 1 s more.
      this.ClockTime += this.dragOrigin + delta - this.DisplayRangeEnd;
      this.Seek(this.ClockTime, xAxisMappingInstance);
    }

    public void Enabled(bool enabled)
    {
      // Disabling uses the Reset state, which makes Drag, Play, Pause and Seek return without
      // effect; enabling picks Live or Paused from the session's live flag.
      if (!enabled) {
        this.SetState(PanningState.Reset);
      }
      else {
        this.SetState(this.isSessionLive ? PanningState.Live : PanningState.Paused);
      }
    }

    public long ForwardSession(IXAxisMappingInstance xAxisMappingInstance)
    {
      // Each call steps one speed up, for example from index 0 (1x) to 1 (2x), or from −2 (−4x) to
      // −1 (−2x). The index stops at the last entry, so repeated calls hold at 128x.
      Interlocked.Increment(ref this.rateIndex);

      if (Math.Abs(this.rateIndex) > this.rateValues.Count - 1)
        this.rateIndex = this.rateIndex < 0 ? -this.rateValues.Count - 1 : this.rateValues.Count - 1;

      // Play stores the rate and switches to Playing; if the panner is already Playing, only the
      // rate changes and no StateChanged event is raised.
      this.Play(this.rateIndex < 0 ? -this.rateValues[Math.Abs(this.rateIndex)] : this.rateValues[this.rateIndex], xAxisMappingInstance);

      // Returns the rate now in effect, truncated to a whole number.
      return (long)this.panningRate;
    }

    public bool IsPaused() => this.panningState == PanningState.Paused;

    public double PanningRate() => this.panningRate;

    public void Pause()
    {
      if (this.panningState == PanningState.Reset || !this.IsSessionValidWithTimebase())
        return;

      this.SetState(PanningState.Paused);
    }

    public void Play(double rate, IXAxisMappingInstance xAxisMappingInstance)
    {
      if (this.panningState == PanningState.Reset || !this.IsSessionValidWithTimebase())
        return;

      // A null mapping falls back to the provider's default mapping.
      if (xAxisMappingInstance == null)
      {
        xAxisMappingInstance = this.defaultXAxisMappingProvider.DefaultXAxisMappingInstance;
      }

      this.SetSelectedXAxisMapping(xAxisMappingInstance);
      this.panningRate = rate;
      this.SetState(PanningState.Playing);
    }

    public void Play(IXAxisMappingInstance xAxisMappingInstance)
    {
      if (this.panningState == PanningState.Reset || !this.IsSessionValidWithTimebase())
        return;

      if (xAxisMappingInstance == null)
      {
        xAxisMappingInstance = this.defaultXAxisMappingProvider.DefaultXAxisMappingInstance;
      }

      // A live session follows live data in the Live state; otherwise playback starts at 1x.
      if (this.isSessionLive)
      {
        this.SetSelectedXAxisMapping(xAxisMappingInstance);
        this.SetState(PanningState.Live);
      }
      else {
        this.Play(1.0, xAxisMappingInstance);
      }
    }

    public void Reset()
    {
      // Returns to Paused and drops the session; events are detached before the controller
      // reference is cleared because UnsubscribeFromEvents needs that reference.
      lock (this.resetLock)
      {
        this.SetState(PanningState.Paused);

        this.IsInitialised = false;

        this.UnsubscribeFromEvents();
        this.compositeSessionController = null;

        this.ResetSelectedXAxisMapping();
      }
    }

    public long RewindSession(IXAxisMappingInstance xAxisMappingInstance)
    {
      // Each call steps one speed down, for example from index 0 (1x) to −1 (−2x); because index
      // −1 maps to table entry 1, there is no −1x step. The index stops at −7, holding at −128x.
      Interlocked.Decrement(ref this.rateIndex);

      if (Math.Abs(this.rateIndex) > this.rateValues.Count - 1)
        this.rateIndex = this.rateIndex < 0 ? -this.rateValues.Count + 1 : this.rateValues.Count - 1;

      this.Play(this.rateIndex < 0 ? -this.rateValues[Math.Abs(this.rateIndex)] : this.rateValues[this.rateIndex], xAxisMappingInstance);

      return (long)this.panningRate;
    }

    public void SetSession(ICompositeSessionController newSessionController)
    {
      // Null or the already attached controller is ignored, so a repeat call does not subscribe
      // the handlers twice.
      if (newSessionController == null || this.compositeSessionController == newSessionController)
        return;

      // Detaches the previous controller's handlers and clears its state before the new controller
      // is taken.
      this.Reset();

      this.compositeSessionController = newSessionController;
      this.compositeSessionController.StateChanged += HandleSessionChanged;
      this.InitializePanner();

      this.compositeSessionController.StartTimeChanged += HandleSessionStartTimeChanged;
      this.compositeSessionController.EndTimeChanged += HandleSessionEndTimeChanged;
      this.compositeSessionController.TimebaseChanged += HandleTimebaseChanged;
      this.compositeSessionController.PointChanged += HandlePointChanged;

      // A live session with at most one session controller starts following live data at once.
      if (this.isSessionLive && (newSessionController.SessionControllers.Count <= 1))
      {
        this.Play(this.defaultXAxisMappingProvider.DefaultXAxisMappingInstance);
      }
    }

    public void SkipToSessionEnd(IXAxisMappingInstance xAxisMappingInstance)
    {
      this.Seek(this.SessionEndTimeNs, xAxisMappingInstance);
      this.Pause();
    }

    public void SkipToSessionStart(IXAxisMappingInstance xAxisMappingInstance)
    {
      // When 0 lies before session start plus one display width, ClockTime clamps it to that point
      // (or to the session end) and pauses, so the view lands on the first full window.
      this.Seek(0, xAxisMappingInstance);
      this.Pause();
    }

    public PanningState State() => this.panningState;

    public bool Enabled() => this.panningState != PanningState.Reset;

    public bool IsSessionLive() => this.isSessionLive;

    public void Seek(long position, IXAxisMappingInstance xAxisMappingInstance)
    {
      if (this.panningState == PanningState.Reset || !this.IsSessionValidWithTimebase())
        return;
      this.SetSelectedXAxisMapping(xAxisMappingInstance);
      // Entering Seek turns the timer off and resets the rate to 1x; the ClockTime setter may then
      // switch to Paused if the position is clamped.
      this.SetState(PanningState.Seek);
      this.ClockTime = position;
      // Applies the new clock to the display range and point now, since no timer tick runs in
      // Seek.
      this.Update();
    }

    public void SetState(PanningState newState)
    {
      // Repeating the current state changes nothing and raises no event.
      if (this.panningState == newState)
        return;

      this.panningState = newState;

      switch (this.panningState)
      {
        case PanningState.Live:
          // If the clock trails the session end by more than one display width, it jumps straight
          // to the end. Example: end 100 s, width 10 s and clock 80 s give 100 s.
          if (this.SessionEndTimeNs - this.ClockTime > this.DisplayRangeDuration)
            this.ClockTime = this.SessionEndTimeNs;

          this.updateTimer.Enabled = true;
          break;

        case PanningState.Playing:
          this.PointValue = this.compositeSessionController.Point; // Set new PointValue here in case we were seeking in Paused mode
          // Recomputed so the cursor keeps its distance from the display end during playback.
          this.SetCursorOffset();
          this.updateTimer.Enabled = true;
          break;

        // Paused, Seek and Reset stop the timer and drop back to 1x at index 0.
        default:
          this.updateTimer.Enabled = false;
          this.panningRate = 1;
          this.rateIndex = 0;
          break;
      }

      this.NotifyStateChanged();
    }

    protected override void OnDisposeManagedResources()
    {
      // Detaches from the session first, then unhooks the timer and removes the shutdown callback
      // registered in the constructor.
      this.Reset();

      this.updateTimer.Elapsed -= CurrentTimeInvalidated;
      this.shutdownProcessRegistry.Unregister(Guid);
    }

    /// <summary>
    /// Timer tick: moves the clock by the elapsed time and redraws only when the clock actually
    /// moved.
    /// </summary>
    private void CurrentTimeInvalidated(object sender, TimerEventArgs timerEventArgs)
    {
      var previousClockTime = this.ClockTime;

      if (this.panningState == PanningState.Live)
      {
        lock (this.easingLock)
        {
          // The first Live tick after a state change jumps the clock to the session end and marks
          // the sync as started; later ticks advance it by the real elapsed time.
          if (!this.sessionEndTimeIsInSync && !this.sessionEndTimeSyncIsInProgress)
          {
            this.sessionEndTimeSyncIsInProgress = true;
            this.ClockTime = this.SessionEndTimeNs;
          }
          else {
            this.ClockTime += timerEventArgs.NanosecondsElapsed;
          }
        }
      }
      else if (this.panningState == PanningState.Playing)
      {
        // The elapsed time is scaled by the rate; for example, 16,666,667 ns at 4x moves the clock
        // 66,666,668 ns, and a negative rate moves it backwards.
        this.ClockTime += (long)(timerEventArgs.NanosecondsElapsed * this.panningRate);
      }

      if (this.ClockTime != previousClockTime)
      {
        this.Update();
      }
    }

    private void DisablePanning()
    {
      // Shutdown callback: switches to the Reset state, which stops the timer and blocks further
      // commands.
      this.Enabled(false);
    }

    private void HandlePointChanged(object sender, PointChangedEventArgs eventArgs)
    {
      if (!this.IsSessionValidWithTimebase())
        return;

      this.PointValue = this.compositeSessionController.Point;
    }

    private void HandleSessionChanged(object sender, EventArgs eventArgs)
    {
      if (!this.IsSessionValid())
        return;

      this.isSessionLive = this.compositeSessionController.State == SessionState.Live;

      // A session that stops being live pauses a panner that was following it.
      if (!this.isSessionLive && this.panningState == PanningState.Live)
      {
        this.SetState(PanningState.Paused);
      }

      // A session that becomes live starts Live following when the panner is paused and no session
      // controllers are listed.
      if (this.isSessionLive && this.panningState == PanningState.Paused
            && this.compositeSessionController.SessionControllers.Count < 1)
      {
        this.Play(this.defaultXAxisMappingProvider.DefaultXAxisMappingInstance);
      }
    }

    private void HandleSessionEndTimeChanged(object sender, EventArgs eventArgs)
    {
      if (!this.IsSessionValidWithTimebase())
        return;

      // The cached end is never allowed before the session start.
      this.SessionEndTimeNs = Math.Max(this.compositeSessionController.EndTime, this.sessionStartTimeNs);
      // Target half a second (500,000,000 ns) behind the new end.
      var newClockTime = this.SessionEndTimeNs - 500000000;

      if (this.panningState == PanningState.Live)
      {
        lock (this.easingLock)
        {
          // Once synced, or before any Live tick has started a sync, the clock is realigned only
          // if it has drifted 2 s or more from the end. Example: end 100 s and clock 97.9 s give
          // 99.5 s.
          if (this.sessionEndTimeIsInSync || !this.sessionEndTimeSyncIsInProgress)
          {
            if (this.ClockTime >= this.SessionEndTimeNs + 2000000000
              || this.ClockTime <= this.SessionEndTimeNs - 2000000000)
            {
              this.ClockTime = newClockTime;
              this.sessionEndTimeIsInSync = true;
            }
          }
          else
          {
            // A sync started by the first Live tick is finished here by moving the clock to half a
            // second behind the end.
            this.ClockTime = newClockTime;
            this.sessionEndTimeIsInSync = true;
          }
        }
      }
    }

    private void HandleSessionStartTimeChanged(object sender, EventArgs e)
    {
      if (!this.IsSessionValidWithTimebase())
        return;

      // Keeps the start from passing the cached session end.
      this.sessionStartTimeNs = Math.Min(this.compositeSessionController.StartTime, this.SessionEndTimeNs);
    }

    private void HandleTimebaseChanged(object sender, TimebaseChangedEventArgs eventArgs)
    {
      if (!this.IsSessionValidWithTimebase())
        return;

      // Takes the externally set range as the new view, moves the clock to its end and recomputes
      // the cursor offset for it.
      this.DisplayRangeStart = this.compositeSessionController.Timebase.Start;
      this.DisplayRangeEnd = this.compositeSessionController.Timebase.End;
      this.DisplayRangeDuration = this.compositeSessionController.Timebase.Length;
      this.ClockTime = this.DisplayRangeEnd;

      this.SetCursorOffset();
    }

    private void InitializePanner()
    {
      // Without a timebase nothing is cached, and IsInitialised stays false.
      if (!this.IsSessionValidWithTimebase())
        return;

      this.sessionStartTimeNs = this.compositeSessionController.StartTime;
      this.SessionEndTimeNs = Math.Max(this.compositeSessionController.EndTime, this.sessionStartTimeNs);

      this.isSessionLive = this.compositeSessionController.State == SessionState.Live;
      this.DisplayRangeStart = this.compositeSessionController.Timebase.Start;
      this.DisplayRangeEnd = this.compositeSessionController.Timebase.End;
      this.DisplayRangeDuration = this.compositeSessionController.Timebase.Length;
      this.PointValue = this.compositeSessionController.Point;
      // The clock starts at the display end, so Update sees no offset until the clock moves.
      this.ClockTime = this.DisplayRangeEnd;
      this.SetCursorOffset();

      this.panningRate = 1.0;
      this.rateIndex = 0;

      this.IsInitialised = true;
    }

    private bool IsSessionValid() => this.compositeSessionController != null;

    private bool IsSessionValidWithTimebase() =>
            this.compositeSessionController != null && this.compositeSessionController.Timebase != null;

    private void NotifyStateChanged()
    {
      // Each state change restarts the Live end-time sync handshake.
      this.sessionEndTimeIsInSync = false;
      this.sessionEndTimeSyncIsInProgress = false;

      this.StateChanged?.Invoke(
                this,
                new PannerStateChangedEventArgs(this.panningState, this.panningRate));
    }

    private void ResetSelectedXAxisMapping()
    {
      this.selectedXAxisMapping = null;
    }

    private void SetCursorOffset()
    {
      // With no mapping selected, the previous offset stays.
      if (this.selectedXAxisMapping == null)
        return;

      // The offset is the generic range up to the display end minus the range up to the cursor
      // point; if a range end equals its time, a display end of 10 s and a point of 7 s give 3 s.
      this.datapointOffset = (long)(this.selectedXAxisMapping.CalculateGenericRange(this.DisplayRangeStart, this.DisplayRangeEnd).End -
                                    this.selectedXAxisMapping.CalculateGenericRange(this.DisplayRangeStart, this.PointValue).End);
    }

    private void SetSelectedXAxisMapping(IXAxisMappingInstance selectedMapping)
    {
      this.selectedXAxisMapping = selectedMapping;
    }

    private void UnsubscribeFromEvents()
    {
      if (!this.IsSessionValid())
        return;

      this.compositeSessionController.TimebaseChanged -= HandleTimebaseChanged;
      this.compositeSessionController.PointChanged -= HandlePointChanged;
      this.compositeSessionController.StartTimeChanged -= HandleSessionStartTimeChanged;
      this.compositeSessionController.EndTimeChanged -= HandleSessionEndTimeChanged;
      this.compositeSessionController.StateChanged -= HandleSessionChanged;
    }

    private void Update()
    {
      if (!this.IsSessionValidWithTimebase())
        return;

      // The display bounds are converted to axis values and shifted by the offset GetPanningRatio
      // derives from the clock's distance past the display end and the rate, then converted back
      // to times.
      double selectedAxisRangeStart = this.selectedXAxisMapping.GetAbsoluteAxisValueIntoSessionAtTimestamp(this.DisplayRangeStart);
      double selectedAxisRangeEnd = this.selectedXAxisMapping.GetAbsoluteAxisValueIntoSessionAtTimestamp(this.DisplayRangeEnd);

      double currentTimeOffset = this.selectedXAxisMapping.GetPanningRatio(
        this.compositeSessionController, this.ClockTime - this.DisplayRangeEnd, this.panningRate);

      var newSelectedAxisRangeStart = selectedAxisRangeStart + currentTimeOffset;
      var newSelectedAxisRangeEnd = selectedAxisRangeEnd + currentTimeOffset;

      long newStart = this.selectedXAxisMapping.CalculateTimeFromAbsoluteValue(
        this.compositeSessionController,
        newSelectedAxisRangeStart);

      long newEnd = this.selectedXAxisMapping.CalculateTimeFromAbsoluteValue(
        this.compositeSessionController,
        newSelectedAxisRangeEnd);

      // Nothing is applied when either bound comes back unchanged or as zero.
      if (newStart == this.DisplayRangeStart || newEnd == this.DisplayRangeEnd)
        return;

      if (newStart == 0 || newEnd == 0)
        return;

      this.DisplayRangeStart = newStart;
      this.DisplayRangeEnd = newEnd;

      if (this.panningState == PanningState.Live)
      {
        // Live keeps the cursor on the newest shown data.
        this.PointValue = this.DisplayRangeEnd;
      }
      else {
        // Otherwise the cursor stays datapointOffset axis units behind the new display end.
        var newPointsSelectedivsAxisValue = this.selectedXAxisMapping.GetAbsoluteAxisValueIntoSessionAtTimestamp(this.DisplayRangeEnd)
                                            - this.datapointOffset;

        this.PointValue =
          this.selectedXAxisMapping.CalculateTimeFromAbsoluteValue(
            this.compositeSessionController,
            newPointsSelectedivsAxisValue);
      }

      var controller = this.compositeSessionController;
      // The third argument is true in every state except Live.
      controller?.SetTimebase(this.DisplayRangeStart, this.DisplayRangeEnd, this.panningState != PanningState.Live);
      controller?.SetPoint(this.PointValue, false);
    }
  }
}
