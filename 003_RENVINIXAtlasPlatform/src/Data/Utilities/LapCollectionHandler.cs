/*
 * Applies lap-marker edits to a session's lap collection while keeping lap numbers consecutive.
 * AddOrUpdateLap turns a marker into a Lap, then either overwrites the lap with the marker's
 * lapId, or, when there is no parseable lapId, inserts it by splitting the lap it starts inside.
 * Insertion and removal both take the following laps out of the collection, renumber them by one
 * up or down, rename any called "Lap N", and add them back. Renumbering stops at the first lap
 * that breaks the consecutive sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Platform.Extensions;
using MESL.SqlRace.Domain;
using MESL.SqlRace.Domain.Collections;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Utilities
{
    using Lap = MESL.SqlRace.Domain.Lap;
    using ILap = MESL.SqlRace.Domain.Collections.ILap;
    /// <summary>
    /// We need to emulate the behaviour of mirroring the new lap changes up the chain should and can someone decide to edit, delete or add a lap in CWS.
    /// </summary>
    internal class LapCollectionHandler
    {
        /// <summary>
        /// Zero, used only to build the fallback name "Lap 0" for markers without a label.
        /// </summary>
        private const short PlaceholderLapNumber = default;
        private readonly ILapCollection sessionLapCollection;
        private readonly SessionKey sessionKey;
        /// <summary>
        /// Matches only generated names such as "Lap 12"; any other name is left untouched when a
        /// lap is renumbered.
        /// </summary>
        private readonly Regex numberedLapMatcher = new Regex("^Lap [0-9]+$");

        public LapCollectionHandler(ILapCollection lapCollection, SessionKey sessionKey)
        {
            sessionLapCollection = lapCollection;
            this.sessionKey = sessionKey;
        }

        public Lap AddOrUpdateLap(IMarker lapMarker)
        {
            Lap internalSessionLap = ToLap(lapMarker);
            // Stays null when the marker has no lapId or the lapId does not parse as an int; that
            // null selects insertion.
            int? lapId = GetLapId(lapMarker);

            if (LapWillBeAdded(lapId))
            {
                PerformAddNewLap(internalSessionLap);
            }
            else
            {
                // Updates keep the marker's own lap number and do not renumber any other lap.
                sessionLapCollection.Overwrite(internalSessionLap, sessionLap => sessionLap.LapId == lapId);
            }

            return internalSessionLap;
        }

        public bool RemoveLap(IMarker lapMarker, out Lap removedLap)
        {
            int? lapId = GetLapId(lapMarker);
            // Returns false with removedLap null when no lap has this id. SingleOrDefault throws
            // InvalidOperationException if two laps share it.
            Lap toRemove = sessionLapCollection.SingleOrDefault(l => l.LapId == lapId);

            removedLap = toRemove;
            if (toRemove == null)
            {
                return false;
            }

            // The index is read before removal, so afterwards the laps from that index onward are
            // exactly the ones that followed the removed lap.
            int index = sessionLapCollection.IndexOf(toRemove);
            if (!sessionLapCollection.Remove(toRemove))
            {
                return false;
            }

            // Example: removing lap 3 from laps 1 to 5 gives index 2 and followers 4 and 5; these
            // are compared against 3 and become 3 and 4.
            DecreaseNumbersOfFollowingLaps(index, toRemove.Number);
            return true;
        }

        private void PerformAddNewLap(Lap lap)
        {
            // The first lap that ends after the new start is treated as the lap being split, and
            // every later match as a lap that follows it. This relies on the collection being in
            // time order.
            IList<Lap> lapsContainingTimestamp = sessionLapCollection.Where(sessionLap => sessionLap.EndTime > lap.StartTime).ToList();
            // First throws when no lap ends after the new start, so an insertion needs an existing
            // lap that covers its start time.
            Lap lapToBeSplit = lapsContainingTimestamp.First();
            IList<Lap> lapsToRecreate = lapsContainingTimestamp.Skip(1).ToList();

            RemoveLapsToRecreate(lapsToRecreate);

            AddNewLap(lap, lapToBeSplit);
            // The split lap's number is used as the previous number. Example: splitting lap 2
            // makes the new lap 3, and followers 3 and 4 become 4 and 5.
            RecreateLapsWithUpdatedNumbers(lapsToRecreate, NumberChangeDirection.Increase, lapToBeSplit.Number);
        }

        private void AddNewLap(Lap lap, ILap lapToBeSplit)
        {
            // The new lap takes the number right after the lap it splits; its marker's own
            // lapNumber is overwritten.
            lap.Number = (short)(lapToBeSplit.Number + 1);

            // To avoid an exception it's important to explicitly unset EndTime and then later assign the Marker's EndTimestamp from the caller
            lap.EndTime = null;

            // A marker without a label was named "Lap 0", which matches the pattern, so it is
            // renamed here, for example to "Lap 3".
            UpdateNumberedLapName(lap);

            sessionLapCollection.Add(lap);
        }

        private void DecreaseNumbersOfFollowingLaps(int affectedIndex, short previousLapNumber)
        {
            IList<Lap> lapsToRecreate = sessionLapCollection.Skip(affectedIndex).ToList();

            RemoveLapsToRecreate(lapsToRecreate);
            RecreateLapsWithUpdatedNumbers(lapsToRecreate, NumberChangeDirection.Decrease, previousLapNumber);
        }

        private static bool LapWillBeAdded(int? lapId)
        {
            // The default of int? is null, so only a missing or unparseable id means "add". Any
            // parsed value, including 0, leads to an overwrite.
            return lapId == default;
        }

        private void RemoveLapsToRecreate(IList<Lap> lapsToRecreate)
        {
            foreach (Lap l in lapsToRecreate)
            {
                sessionLapCollection.Remove(l);
            }
        }

        private void RecreateLapsWithUpdatedNumbers(IList<Lap> lapsToRecreate, NumberChangeDirection numberChangeDirection, short previousLapNumber)
        {
            // Once set, the current lap and every later lap are re-added with their numbers and
            // names unchanged.
            bool ignoreNumberSequenceStartedWith = false;

            foreach (Lap currentLap in lapsToRecreate)
            {
                if (!ignoreNumberSequenceStartedWith)
                {
                    // Example: with previous 2 and followers 3, 4, 1, 2, laps 3 and 4 become 4 and
                    // 5. Then 1 is not 4 + 1, so 1 and 2 stay as they are.
                    if (LapIsBeginningOfNewNumberSequence(currentLap, previousLapNumber))
                    {
                        ignoreNumberSequenceStartedWith = true;
                    }
                    else
                    {
                        // Stores the original number before adjusting it, so the next lap is
                        // compared with the old numbering, not the new.
                        previousLapNumber = currentLap.Number;
                        // The enum values +1 and -1 are added directly to the lap number.
                        currentLap.Number += (short)numberChangeDirection;
                        UpdateNumberedLapName(currentLap);
                    }
                }

                // Every lap is re-added, whether changed or not, because all of them were removed
                // first.
                sessionLapCollection.Add(currentLap);
            }
        }

        private static bool LapIsBeginningOfNewNumberSequence(ILap lap, short previousLapNumber)
        {
            return lap.Number != previousLapNumber + 1;
        }

        private void UpdateNumberedLapName(ILap lap)
        {
            if (numberedLapMatcher.IsMatch(lap.Name))
            {
                lap.Name = $"Lap {lap.Number}";
            }
        }

        private static int? GetLapId(IMarker lapMarker)
        {
            // int.TryParse fails on null, empty or non-numeric text, so all of these cases give
            // null.
            string propertyValue = lapMarker.GetPropertyValue("lapId");

            if (!int.TryParse(propertyValue, out int lapId))
            {
                return null;
            }

            return lapId;
        }

        private Lap ToLap(IMarker marker)
        {
            // Only lapTrigger markers are accepted; any other type throws before any property is
            // read.
            if (marker.MarkerType != "lapTrigger")
            {
                throw new InvalidOperationException("Lap marker should have type lapTrigger, but has " + marker.MarkerType);
            }

            // A missing or unparseable lap number becomes 0. Inserted laps get their real number
            // later in AddNewLap.
            string propertyValue = marker.GetPropertyValue("lapNumber");

            if (!short.TryParse(propertyValue, out short lapNumber))
            {
                lapNumber = 0;
            }

            // byte.Parse throws on a missing, non-numeric or out-of-range value such as "300", so
            // such markers are rejected.
            byte triggerSource = byte.Parse(marker.GetPropertyValue("triggerSource"));
            // True only when the property parses as a boolean true; a missing or invalid value
            // counts as false.
            bool countForFastest = bool.TryParse(marker.GetPropertyValue("countForFastest"), out bool value) && value;

            if (!marker.StartTimestamp.HasValue)
            {
                throw new InvalidOperationException("StartTimestamp is null");
            }
            else
            {
                // Stamps the handler's session key on the lap and copies the marker's end
                // timestamp, which may be null.
                return new Lap(
                    marker.StartTimestamp.Value,
                    lapNumber,
                    triggerSource,
                    marker.Label ?? $"Lap {PlaceholderLapNumber}",
                    countForFastest)
                    {
                        SessionKey = sessionKey,
                        EndTime = marker.EndTimestamp
                    };
            }
        }

        /// <summary>
        /// The underlying values are the step added to each following lap's number.
        /// </summary>
        private enum NumberChangeDirection
        {
            Increase = 1,
            Decrease = -1
        }
    }
}
