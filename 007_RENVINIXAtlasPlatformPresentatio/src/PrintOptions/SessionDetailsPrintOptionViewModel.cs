/*
 * Builds the session details offered for printing, one row per detail name, from each session
 * whose time range contains its composite session's current point, and stores the rows the user
 * ticks in configuration. Initialise must run first. It stores the factory for the composite
 * session container controller and calls RefreshSessionDetails, which drops the old rows and
 * colour cache and then restores the saved selection. Rows are built lazily on the first read of
 * SessionDetailViewModels. Each row reports IsChecked changes back here, which raises the
 * selection properties and writes the ticked names to configuration as comma-joined Base64
 * strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.PrintOptions
{
    public class SessionDetailsPrintOptionViewModel : BindableBase
    {
        /// <summary>
        /// Pairs one session summary with the lap under its composite session's current point, or
        /// null when there is none.
        /// </summary>
        private class CurrentSessionDetails
        {
            internal ILap CurrentLap;
            internal ISessionSummary CurrentSessionSummary;
        }

        /// <summary>
        /// A synthetic detail whose value is computed per session instead of read from the
        /// summary's properties.
        /// </summary>
        private class SessionPropertyDefinition
        {
            internal string Name;
            internal Func<CurrentSessionDetails, object> Selector;
        }

        private static readonly SessionPropertyDefinition[] AdditionalSessionSummaryFieldDefinitions =
        {
            new SessionPropertyDefinition
            {
                Name = "Lap",
                Selector = currentSessionDetails =>
                {
                    var lap = currentSessionDetails.CurrentLap;
                    // Fastest lap 7 with a lap time gives "Lap 7f (01:23.456)". A lap without a
                    // lap time leaves the parentheses empty.
                    return lap == null
                        ? "Session has no laps"
                        : $"Lap {lap.Number}{(lap.IsFastest ? "f" : string.Empty)} ({lap.LapTime?.ToDateTime().ToString("mm:ss.fff")})";
                }
            },
            new SessionPropertyDefinition
            {
                Name = "Time",
                Selector = currentSessionDetails =>
                    currentSessionDetails.CurrentSessionSummary.TimeOfRecording.TimeOfDay.ToString("g")
            }
        };

        private const char SessionDetailSeparator = ',';
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        /// <summary>
        /// Caches session colours by session key so that each key is searched only once between
        /// refreshes. Null results are cached as well.
        /// </summary>
        private readonly IDictionary<SessionKey, AtlasColor?> sessionColorCache = new Dictionary<SessionKey, AtlasColor?>();
        private Func<ICompositeSessionContainerController> getCompositeSessionContainerController;
        /// <summary>
        /// Set by Initialise. Reading SessionDetailViewModels before that throws.
        /// </summary>
        private bool isInitialised;
        private IEnumerable<SessionDetailViewModel> sessionDetailViewModels;

        public SessionDetailsPrintOptionViewModel(ILogger logger, IConfigurationService configurationService)
        {
            this.logger = logger;
            this.configurationService = configurationService;
        }

        /// <summary>
        /// Reads the backing field, not the lazy getter, so it is false rather than throwing or
        /// building rows when nothing has been built.
        /// </summary>
        public bool HasSelectedSessionDetailViewModels => SelectedSessionDetailViewModels?.Any() == true;
        public bool HasSessionDetailViewModels => SessionDetailViewModels?.Any() == true;

        public IEnumerable<SessionDetailViewModel> SelectedSessionDetailViewModels =>
            sessionDetailViewModels?.Where(s => s.IsChecked);

        public IEnumerable<SessionDetailViewModel> SessionDetailViewModels
        {
            get
            {
                if (isInitialised == false)
                {
                    throw new InvalidOperationException($"{nameof(SessionDetailsPrintOptionViewModel)} has not been initialised");
                }

                // Rows are built on demand. A null field means they were cleared by a refresh or
                // not built yet.
                if (sessionDetailViewModels == null)
                {
                    InitialiseSessionParameterViewModels();
                }

                // If no session lies under its current point, the build leaves the field null, so
                // this returns an empty sequence and retries on the next read.
                return sessionDetailViewModels ?? Enumerable.Empty<SessionDetailViewModel>();
            }
        }

        /// <summary>
        /// Fixed detail names paired with empty values. These make every fixed name a row even when
        /// no session has it.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, object>> WellKnownSessionDetails =>
            WellKnownSessionDetailNames.FixedSessionDetailNames.Select(sd =>
                new KeyValuePair<string, object>(sd, string.Empty));

        public void Initialise(Func<ICompositeSessionContainerController> getCompositeSessionContainerController)
        {
            this.getCompositeSessionContainerController = getCompositeSessionContainerController;
            isInitialised = true;

            RefreshSessionDetails();
        }

        /// <summary>
        /// Clearing first unsubscribes the old rows. The load then rebuilds rows through the lazy
        /// getter and re-ticks the saved names.
        /// </summary>
        public void RefreshSessionDetails()
        {
            ClearSessionDetails();
            LoadSelectedSessionDetails();
        }

        private void ClearSessionDetails()
        {
            if (sessionDetailViewModels != null)
            {
                foreach (var sessionDetailViewModel in sessionDetailViewModels)
                {
                    // Detaches handlers so that discarded rows no longer trigger saves.
                    sessionDetailViewModel.PropertyChanged -= SessionDetailViewModelOnPropertyChanged;
                }
            }

            // Colours can change between refreshes, so cached colours are dropped with the rows.
            sessionColorCache.Clear();
            sessionDetailViewModels = null;

            // Bindings reread SessionDetailViewModels, which builds the rows again.
            NotifySessionDetailsChanged();
        }

        /// <summary>
        /// Both ends are inclusive, so a point equal to EndTime still counts as inside.
        /// </summary>
        private static bool CurrentPointInsideSession(long currentPoint, ISessionController session) =>
            currentPoint >= session.StartTime && currentPoint <= session.EndTime;

        private AtlasColor? FindSessionColor(ISessionSummary sessionSummary)
        {
            // Takes the colour of the first composite session that owns a controller with this
            // summary's key. The colour is null if none owns one.
            if (!sessionColorCache.TryGetValue(sessionSummary.Key, out var sessionColor))
            {
                sessionColor = getCompositeSessionContainerController
                    .Invoke()
                    .CompositeSessions
                    .FirstOrDefault(s => s.SessionControllers.Any(t => t.Key == sessionSummary.Key))
                    ?.Color;
                sessionColorCache.Add(sessionSummary.Key, sessionColor);
            }

            return sessionColor;
        }

        private static IEnumerable<KeyValuePair<string, object>> GetAdditionalSessionSummaryFields(
            CurrentSessionDetails s) =>
            AdditionalSessionSummaryFieldDefinitions.Select(ssf =>
                new KeyValuePair<string, object>(ssf.Name, ssf.Selector(s)));

        /// <summary>
        /// Pairs each composite session with its Point and expands it into its session controllers.
        /// The lap under that point is shared by all its sessions. Only controllers whose
        /// start-to-end range includes the point are kept. A null controller or a null composite
        /// session list yields an empty list.
        /// </summary>
        private IList<CurrentSessionDetails> GetCurrentSessionDetails()
        {
            var compositeSessions = getCompositeSessionContainerController
                .Invoke()
                ?.CompositeSessions;

            return compositeSessions == null
                ? new List<CurrentSessionDetails>()
                : compositeSessions
                    .Select(compositeSession => new {compositeSession, currentPoint = compositeSession.Point})
                    .SelectMany(a => a.compositeSession.SessionControllers, (a, session) => new {a, session})
                    .Select(a => new {a, currentLap = a.a.compositeSession.GetLapUnderCurrentPoint()})
                    .Where(a => CurrentPointInsideSession(a.a.a.currentPoint, a.a.session))
                    .Select(a => new CurrentSessionDetails
                    {
                        CurrentSessionSummary = a.a.session.SessionSummary,
                        CurrentLap = a.currentLap
                    })
                    .ToList();
        }

        /// <summary>
        /// Flattens every session's details into name, text and colour entries, then groups them by
        /// name into one row per name.
        /// </summary>
        private void InitialiseSessionParameterViewModels()
        {
            var currentSessionDetails = GetCurrentSessionDetails();

            if (!currentSessionDetails.Any())
            {
                return;
            }

            sessionDetailViewModels = currentSessionDetails
                .Select(s =>
                {
                    var additionalSessionSummaryFields = GetAdditionalSessionSummaryFields(s);
                    // Union removes pairs equal in both key and value. A detail already present
                    // with the same value is therefore kept once per session, while a fixed name
                    // stays as an empty entry alongside it.
                    return new Tuple<IEnumerable<KeyValuePair<string, object>>, ISessionSummary>(
                        s.CurrentSessionSummary.Properties
                            .Union(additionalSessionSummaryFields)
                            .Union(WellKnownSessionDetails),
                        s.CurrentSessionSummary);
                })
                .SelectMany(s => s.Item1.Select(p =>
                    new
                    {
                        p.Key,
                        Value = Convert.ToString(p.Value),
                        Color = FindSessionColor(s.Item2)
                    }))
                .OrderBy(s => s.Key)
                .GroupBy(s => s.Key)
                .Select(g =>
                {
                    var sessionDetailViewModel = new SessionDetailViewModel
                    {
                        Name = g.Key
                    };
                    // Only non-empty texts become values. A fixed name that no session supplies
                    // appears as a row with no values.
                    sessionDetailViewModel.Values.ClearAndAddRange(g
                        .Where(s => !string.IsNullOrEmpty(s.Value))
                        .Select(s => new SessionDetailValue(s.Value, s.Color)));
                    return sessionDetailViewModel;
                })
                .ToList();

            // Subscribing after the list is materialised means the handlers belong to the
            // instances stored in the field.
            foreach (var sessionParameterViewModel in sessionDetailViewModels)
            {
                sessionParameterViewModel.PropertyChanged += SessionDetailViewModelOnPropertyChanged;
            }
        }

        /// <summary>
        /// Restores ticks from the setting written by SaveSessionDetailSelection, matching names
        /// case-insensitively. Saved names with no current row are skipped.
        /// </summary>
        private void LoadSelectedSessionDetails()
        {
            try
            {
                if (configurationService.TryGetStringValue(PresentationResources.PrintingCategoryName,
                    PresentationResources.SessionDetailsSubCategoryName,
                    PresentationResources.SelectedSessionDetailsSettingName,
                    out var stringValue))
                {
                    using (var enumerator = stringValue.Split(SessionDetailSeparator)
                        .Select(s => s.FromBase64())
                        .GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var sessionDetailName = enumerator.Current;
                            var sessionDetailViewModel = SessionDetailViewModels
                                .FirstOrDefault(s => string.Equals(s.Name, sessionDetailName,
                                    StringComparison.OrdinalIgnoreCase));

                            if (sessionDetailViewModel != null)
                            {
                                // Setting IsChecked fires the handler, which immediately rewrites
                                // the stored setting from the rows ticked so far.
                                sessionDetailViewModel.IsChecked = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading or applying saved names is logged and ends the
                // restore. Rows already ticked stay ticked.
                logger.Error("Failed to load saved session detail selection", ex);
            }
        }

        private void NotifySessionDetailsChanged()
        {
            OnPropertyChanged(nameof(SessionDetailViewModels));
            OnPropertyChanged(nameof(SelectedSessionDetailViewModels));
            OnPropertyChanged(nameof(HasSessionDetailViewModels));
        }

        /// <summary>
        /// Runs on every tick change. Write failures are logged and not rethrown, so toggling a row
        /// never fails.
        /// </summary>
        private void SaveSessionDetailSelection()
        {
            try
            {
                configurationService.WriteValue(PresentationResources.PrintingCategoryName,
                    PresentationResources.SessionDetailsSubCategoryName,
                    PresentationResources.SelectedSessionDetailsSettingName,
                    SerializeSelectedSessionDetailNames(),
                    true);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to save selected session details", ex);
            }
        }

        /// <summary>
        /// Encodes each ticked name separately, then joins them with commas. Names "A" and "B"
        /// become their two encodings separated by a comma. One name gives its encoding alone, and
        /// none gives an empty string.
        /// </summary>
        private string SerializeSelectedSessionDetailNames()
        {
            var selection = SessionDetailViewModels
                .Where(s => s.IsChecked)
                .Select(s => s.Name.ToBase64())
                .ToList();

            return selection.Any()
                ? selection.Aggregate((a, b) => $"{a}{SessionDetailSeparator}{b}")
                : string.Empty;
        }

        private void SessionDetailViewModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only IsChecked changes affect the selection. Other row property changes are ignored.
            if (propertyChangedEventArgs.PropertyName == SessionDetailViewModel.IsCheckedPropertyName)
            {
                OnPropertyChanged(nameof(SelectedSessionDetailViewModels));
                OnPropertyChanged(nameof(HasSelectedSessionDetailViewModels));
                SaveSessionDetailSelection();
            }
        }
    }

    /// <summary>
    /// One displayed value of a detail row and the colour of the session it came from. The colour
    /// is null when no composite session owns that session.
    /// </summary>
    public class SessionDetailValue
    {
        public SessionDetailValue(string value, AtlasColor? color)
        {
            Value = value;
            Color = color;
        }

        public AtlasColor? Color { get; }
        public string Value { get; }
    }
}
