using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Model for CompositeSessionContainer.
    /// </summary>
    [Serializable]
    public class CompositeSessionContainerModel : EntityBase
    {
        /// <summary>
        /// Guards only the compositeSessions reference. Add and Remove swap in a new list rather
        /// than changing the current one, so a list already returned by the getter stays as it was.
        /// </summary>
        private readonly object compositeSessionsLock;

        private List<CompositeSessionModel> compositeSessions;

        private List<RecorderMappingModel> recorderMappings;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CompositeSessionContainerModel" /> class.
        /// </summary>
        public CompositeSessionContainerModel()
        {
            compositeSessionsLock = new object();

            recorderMappings = new List<RecorderMappingModel>();
            compositeSessions = new List<CompositeSessionModel>();
        }

        /// <summary>
        ///     Gets or sets the user specified Alias for the CompositeSessionContainer.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        ///     Gets or sets the composite sessions.
        /// </summary>
        /// <value>The composite sessions.</value>
        [XmlArray("CompositeSessions"), XmlArrayItem(typeof(CompositeSessionModel))]
        public List<CompositeSessionModel> CompositeSessions
        {
            get
            {
                lock (compositeSessionsLock)
                {
                    // Returns the live list. Callers that modify it directly do so outside this
                    // lock.
                    return compositeSessions;
                }
            }
            set
            {
                lock (compositeSessionsLock)
                {
                    compositeSessions = value;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the index of the recorder mapping.
        /// </summary>
        /// <value>The index of the recorder mapping.</value>
        public int Index { get; set; }

        /// <summary>
        ///     Indicates if the session is on the TimelineScrubber.
        /// </summary>
        /// <value><c>true</c> if this instance is on timeline; otherwise, <c>false</c>.</value>
        public bool IsOnTimeline { get; set; }

        /// <summary>
        ///     Indicates if the composite session is pinned onto the timeline.
        /// </summary>
        /// <value><c>true</c> if this instance is pinned on timeline; otherwise, <c>false</c>.</value>
        public bool IsPinnedOnTimeline { get; set; }

        /// <summary>
        ///     Gets or sets the recorder mappings.
        /// </summary>
        /// <value>The recorder mappings.</value>
        [XmlArray("RecorderMappings"), XmlArrayItem(typeof(RecorderMappingModel))]
        public List<RecorderMappingModel> RecorderMappings
        {
            // A null assigned by a serializer or a caller is replaced by an empty list on first
            // read. Unlike CompositeSessions, this property has no lock.
            get => recorderMappings ?? (recorderMappings = new List<RecorderMappingModel>());
            set => recorderMappings = value;
        }

        /// <summary>
        ///     Gets or sets the set color.
        /// </summary>
        /// <value>The set color.</value>
        public string SetColor { get; set; }

        /// <summary>
        ///     Gets or sets the set flag.
        /// </summary>
        /// <value>The built in color set (A-T) or empty if there is none.</value>
        public string SetFlag { get; set; }

        /// <summary>
        ///     Gets or sets the set number.
        /// </summary>
        /// <value>The set number.</value>
        public int SetNumber { get; set; }

        /// <summary>
        ///     Adds the composite session.
        /// </summary>
        /// <param name="compositeSession">The composite session.</param>
        public void AddCompositeSession(CompositeSessionModel compositeSession)
        {
            lock (compositeSessionsLock)
            {
                // Copies the list and then adds to the copy. Duplicates are not checked, so the
                // same session can appear twice.
                compositeSessions = new List<CompositeSessionModel>(compositeSessions) { compositeSession };
            }
        }

        /// <summary>
        ///     Removes the composite session.
        /// </summary>
        /// <param name="compositeSession">The composite session.</param>
        public void RemoveCompositeSession(CompositeSessionModel compositeSession)
        {
            lock (compositeSessionsLock)
            {
                // Matches on Guid rather than reference, so every entry sharing that Guid is
                // removed. An unknown session still produces a new, equal list.
                compositeSessions = compositeSessions.Where(cs => cs.Guid != compositeSession.Guid).ToList();
            }
        }

        /// <summary>
        ///     Updates the session.
        /// </summary>
        /// <param name="compositeSessionModel">The composite session model.</param>
        public void UpdateSession(CompositeSessionModel compositeSessionModel)
        {
            lock (compositeSessionsLock)
            {
                // The model's own Index is used as its position and must lie in 0..Count-1, or
                // this throws ArgumentOutOfRangeException. Unlike Add and Remove, this writes into
                // the current list, so lists returned earlier see the change.
                compositeSessions[compositeSessionModel.Index] = compositeSessionModel;
            }
        }
    }
}
