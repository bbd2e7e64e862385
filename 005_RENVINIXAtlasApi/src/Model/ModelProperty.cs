using System.Diagnostics;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// A simple key value pair for a model
    /// </summary>
    [System.Serializable]
    [DebuggerDisplay("Property {PropertyName}")]
    public class ModelProperty
    {
        private object currentValueByType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty"/> class.
        /// </summary>
        public ModelProperty()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public ModelProperty(string name, object value)
        {
            // Set on the field directly, then marked edited, so a new property counts as unapplied
            // until ApplyChanges runs.
            currentValueByType = value;
            OriginalValueByType = null;
            PropertyName = name;
            IsEdited = true;
        }

        /// <summary>
        ///     Gets or sets the current value.
        /// </summary>
        /// <value>The current value.</value>
        public string CurrentValue
        {
            // Null reads as an empty string. Writing stores the string itself, which replaces any
            // typed value and marks the property edited.
            get => currentValueByType == null ? string.Empty : currentValueByType.ToString();

            set => CurrentValueByType = value;
        }

        /// <summary>
        ///     Gets or sets the current value specified by type.
        /// </summary>
        /// <value>The current value by type.</value>
        public object CurrentValueByType
        {
            get => currentValueByType;

            set
            {
                currentValueByType = value;
                // Any assignment marks the property edited, even when the value is the same.
                IsEdited = true;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is applied.
        /// </summary>
        /// <value><c>true</c> if this instance is applied; otherwise, <c>false</c>.</value>
        public bool IsApplied { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is edited.
        /// </summary>
        /// <value><c>true</c> if this instance is edited; otherwise, <c>false</c>.</value>
        public bool IsEdited { get; set; }

        /// <summary>
        /// Gets or sets the original value by type.
        /// </summary>
        /// <value>The original value by type.</value>
        public object OriginalValueByType { get; set; }

        /// <summary>
        ///     Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName { get; set; }

        /// <summary>
        /// Applies the changes.
        /// </summary>
        public void ApplyChanges()
        {
            // Skipping unedited properties keeps OriginalValueByType from being overwritten by an
            // unchanged value.
            if (!IsEdited)
            {
                return;
            }

            OriginalValueByType = CurrentValueByType;
            IsApplied = true;
            IsEdited = false;
        }

        /// <summary>
        /// Discard the local setting back to the original value.
        /// </summary>
        public void DiscardChanges()
        {
            // Assigning through the property sets IsEdited to true, so it must be cleared on the
            // next line, not before.
            CurrentValueByType = OriginalValueByType;
            IsEdited = false;
        }
    }
}
