using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using System;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Class holding new lap.
    /// </summary>
    public class NewLapData : INewLapData
    {
        /// <summary>
        /// Signal id.
        /// </summary>
        private static readonly Guid Id = new("F1E6A59A-4C14-45A0-BE45-BAC302046470");

        /// <inheritdoc />
        public ILap Lap { get; set; }

        /// <inheritdoc />
        public Guid SetId { get; set; }

        /// <inheritdoc />
        public Guid SessionId { get; set; }

        /// <summary>
        /// Every instance reports the same fixed signal id.
        /// </summary>
        [Obsolete("Deprecated, please use `Id` instead.")]
        public Guid SignalId => Id;
    }
}
