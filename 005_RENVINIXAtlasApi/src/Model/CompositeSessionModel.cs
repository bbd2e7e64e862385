using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Model for CompositeSession.
    /// </summary>
    [Serializable]
    public class CompositeSessionModel : EntityBase
    {
        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="CompositeSessionModel" /> class.
        /// </summary>
        public CompositeSessionModel() => Sessions = new List<SessionModel>();

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        ///     Chosen color to be used when not attempting to inherit a color
        /// </summary>
        /// <value>The color of the accent.</value>
        public string Color { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [compare automatic fit laps].
        /// </summary>
        /// <value><c>true</c> if [compare automatic fit laps]; otherwise, <c>false</c>.</value>
        public bool CompareAutoFitLaps { get; set; }

        /// <summary>
        ///     Gets or sets the compare Auto Fit Laps Limit.
        /// </summary>
        /// <value>The compare Auto Fit Laps Limit.</value>
        public double CompareAutoFitLapsLimit { get; set; }

        /// <summary>
        ///     Gets or sets the compare lap identifier.
        /// </summary>
        /// <value>The compare lap identifier.</value>
        public int CompareLapId { get; set; }

        /// <summary>
        ///     Gets or sets the compare lap session key.
        /// </summary>
        /// <value>The compare lap session key.</value>
        public SessionKey CompareLapSessionKey { get; set; }

        /// <summary>
        ///     Gets or sets the session compare mode.
        /// </summary>
        /// <value>The session compare mode.</value>
        public SessionCompareMode SessionCompareMode { get; set; } = SessionCompareMode.FastestLap;

        /// <summary>
        ///     Gets or sets the generic offset.
        /// </summary>
        /// <value>The generic offset.</value>
        public double GenericOffset { get; set; }

        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        ///     Gets or sets the index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Indicates if the CompositeSessionModel.Color is the result of a Recorder Based color
        /// </summary>
        public bool IsRecorderColorSet { get; set; }

        /// <summary>
        ///     Gets or sets the offset.
        /// </summary>
        public long Offset { get; set; }

        /// <summary>
        ///     Gets or sets the sessions.
        /// </summary>
        /// <value>The sessions.</value>
        [XmlArray("Sessions"), XmlArrayItem(typeof(SessionModel))]
        public List<SessionModel> Sessions { get; set; }

        #endregion Public Properties
    }
}
