using RENVINIX.Atlas.Api.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Provides base functionality for a model
    /// </summary>
    [System.Serializable]
    public abstract class EntityBase : IDeserializationCallback, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached array of the property list, rebuilt lazily by the Properties getter. Every change
        /// to the list must reset it to null, or readers get stale data.
        /// </summary>
        [System.NonSerialized]
        private ModelProperty[] immutableProperties;

        [System.NonSerialized]
        private Logger logger;

        /// <summary>
        /// The only serialized state of the property bag. All access goes through propertiesLock.
        /// </summary>
        private List<ModelProperty> properties;

        /// <summary>
        /// Not serialized. When deserialization skips the constructor it stays null until
        /// OnDeserialization runs, and locking on null throws ArgumentNullException.
        /// </summary>
        [System.NonSerialized]
        private object propertiesLock;

        /// <summary>
        ///     Initializes a new instance of the <see cref="EntityBase" /> class.
        /// </summary>
        protected EntityBase()
        {
            // Every new entity gets a fresh Guid; Validate treats Guid.Empty as invalid.
            Guid = Guid.NewGuid();
            propertiesLock = new object();
            properties = new List<ModelProperty>();
        }

        /// <inheritdoc />
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the <see cref="System.Object"/> with the specified property name.
        /// </summary>
        public virtual object this[string propertyName]
        {
            // A missing key reads as null. Writing raises PropertyChanged unless the stored value
            // already equals the new one.
            get => GetValue<object>(propertyName);
            set => SetValue(propertyName, value);
        }

        /// <summary>
        ///     Gets or sets the GUID.
        /// </summary>
        /// <value>The GUID.</value>
        public Guid Guid { get; set; }

        /// <summary>
        ///     Gets or sets the identity.
        /// </summary>
        /// <value>The identity.</value>
        public string Identity { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is locked to current association.
        /// </summary>
        /// <value><c>true</c> if this instance is locked to current association; otherwise, <c>false</c>.</value>
        public bool IsLockedToCurrentAssociation { get; set; }

        /// <summary>
        ///     Determines whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid => Validate();

        /// <summary>
        ///     Gets or sets the parent identity.
        /// </summary>
        /// <value>The parent identity.</value>
        public string ParentIdentity { get; set; }

        /// <summary>
        ///     Gets or sets the properties.
        /// </summary>
        /// <value>The properties.</value>
        [XmlArray("Properties"), XmlArrayItem(typeof(ModelProperty))]
        public ModelProperty[] Properties
        {
            get
            {
                lock (propertiesLock)
                {
                    // The same array instance is returned until the next change, so callers must
                    // not modify it. Later changes build a new array and leave earlier snapshots
                    // intact.
                    if (immutableProperties == null)
                    {
                        immutableProperties = properties.ToArray();
                    }

                    return immutableProperties;
                }
            }

            set
            {
                lock (propertiesLock)
                {
                    if (properties == null)
                    {
                        properties = new List<ModelProperty>();
                    }
                    else
                    {
                        properties.Clear();
                    }

                    // Replaces the contents and keeps the same list. A null value throws
                    // ArgumentNullException from AddRange after the list has already been cleared.
                    properties.AddRange(value);
                    immutableProperties = null;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the serialized layout.
        /// </summary>
        /// <value>The serialized layout.</value>
        public string SerializedLayout { get; set; }

        /// <summary>
        ///     Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        #region Callback Methods

        /// <inheritdoc />
        public virtual void OnDeserialization(object sender)
        {
            // The lock and the list are rebuilt here because a deserializer that skips the
            // constructor leaves them null.
            if (propertiesLock == null)
            {
                propertiesLock = new object();
            }

            if (properties == null)
            {
                properties = new List<ModelProperty>();
            }
        }

        #endregion

        /// <summary>
        ///     Adds the property.
        /// </summary>
        /// <param name="propertiesToAdd">The properties to add.</param>
        public void AddProperty(params ModelProperty[] propertiesToAdd)
        {
            lock (propertiesLock)
            {
                // No duplicate check. Adding an existing name creates a second entry, and lookups
                // return the first one.
                properties.AddRange(propertiesToAdd);
                immutableProperties = null;
            }
        }

        /// <summary>
        ///     Gets the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public ModelProperty GetProperty(string propertyName)
        {
            lock (propertiesLock)
            {
                // Case-sensitive match; null entries are skipped and the first match wins. Callers
                // that already hold this lock may re-enter it, because Monitor locks are
                // reentrant.
                return properties.FirstOrDefault(a => a != null && a.PropertyName.Equals(propertyName));
            }
        }

        /// <summary>
        ///     Gets the value.
        /// </summary>
        /// <typeparam name="T"><see cref="T:System.Object" /></typeparam>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public virtual T GetValue<T>(string key)
        {
            var property = GetProperty(key);

            // A plain cast with no conversion. A missing key gives default(T); a stored value of
            // another type throws InvalidCastException. TryGetValue converts instead.
            return property != null ? (T)property.CurrentValueByType : default(T);
        }

        /// <summary>
        ///     Gets the value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public T GetValue<T>(string key, T defaultValue) => TryGetValue<T>(key, out var item) ? item : defaultValue;

        /// <summary>
        ///     Initializes the specified parent identity.
        /// </summary>
        /// <param name="parentIdentity">The parent identity.</param>
        public virtual void Initialize(string parentIdentity)
        {
            // Only the Guid is renewed; derived classes set Identity and ParentIdentity
            // themselves.
            Guid = Guid.NewGuid();
        }

        /// <summary>
        /// Called when [clone].
        /// </summary>
        /// <param name="parentItem">The parent item.</param>
        public virtual void OnClone(EntityBase parentItem)
        {
        }

        /// <summary>
        ///     Removes all properties.
        /// </summary>
        /// <param name="predicate">The filter.</param>
        /// <returns><c>true</c> if properties that were removed; otherwise <c>false</c> </returns>
        public bool RemoveAllProperties(Predicate<ModelProperty> predicate)
        {
            // Filters a snapshot and then swaps in a new list, both under the lock. When nothing
            // matches, the list is left as it was and false is returned.
            lock (propertiesLock)
            {
                var currentProperties = Properties;
                var originalCount = currentProperties.Length;
                var updatedProperties = new List<ModelProperty>(originalCount);
                updatedProperties.AddRange(currentProperties.Where(p => !predicate.Invoke(p)));
                if (updatedProperties.Count == originalCount)
                {
                    return false;
                }

                properties = updatedProperties;
                immutableProperties = null;
            }

            return true;
        }

        /// <summary>
        /// Removes the value.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool RemoveValue(string key)
        {
            lock (propertiesLock)
            {
                // GetProperty takes the same lock again, which is allowed because Monitor locks
                // are reentrant.
                var property = GetProperty(key);

                if (property == null)
                {
                    return false;
                }

                properties.Remove(property);
                immutableProperties = null;
                return true;
            }
        }

        /// <summary>
        ///     Sets the value.
        /// </summary>
        /// <typeparam name="T">Property Type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="item">The item.</param>
        public virtual void SetValue<T>(string key, T item)
        {
            var property = SetValueWithoutNotify(key, item);
            // A null result means the value was unchanged, so no event is raised.
            if (property == null)
            {
                return;
            }

            NotifyPropertyChanged(property.PropertyName);
        }

        /// <summary>
        ///     Sets the <see cref="T:System.Object" /> without raising the Property changed event.
        /// </summary>
        /// <typeparam name="T">Property Type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="item">The preference.</param>
        public ModelProperty SetValueWithoutNotify<T>(string key, T item)
        {
            lock (propertiesLock)
            {
                var property = GetProperty(key);

                if (property != null)
                {
                    // An equal value is a no-op and returns null, which suppresses the
                    // notification. A stored null is always overwritten.
                    if (property.CurrentValueByType != null && property.CurrentValueByType.Equals(item))
                    {
                        return null;
                    }

                    property.CurrentValueByType = item;
                    // ApplyChange copies the current value into OriginalValueByType and clears
                    // IsEdited. Values set through the bag are therefore committed at once, and
                    // DiscardChanges returns to this same value.
                    ApplyChange(property);
                }
                else
                {
                    // A new ModelProperty is marked edited, and ApplyChange commits it before it
                    // is added to the list.
                    property = new ModelProperty(key, item);
                    ApplyChange(property);
                    properties.Add(property);
                    immutableProperties = null;
                }

                return property;
            }
        }

        /// <summary>
        ///     Tries the get value.
        /// </summary>
        /// <typeparam name="T">The type to return the setting in</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The setting.</param>
        /// <returns><c>true</c> if successful in retrieving a value; otherwise, <c>false</c>.</returns>
        public bool TryGetValue<T>(string key, out T value)
        {
            lock (propertiesLock)
            {
                // Scans every entry. The first one with the name and a non-null value wins. A
                // failed conversion is logged and scanning continues, so a later duplicate can
                // still supply the value.
                for (var i = 0; i < properties.Count; i++)
                {
                    var property = properties[i];

                    try
                    {
                        if (property != null && property.PropertyName == key && property.CurrentValueByType != null)
                        {
                            if (property.CurrentValueByType is T)
                            {
                                value = (T)property.CurrentValueByType;
                            }
                            else if (typeof(T) == typeof(AtlasColor))
                            {
                                // AtlasColor is rebuilt from the stored value's string form.
                                value = (T)(object)new AtlasColor(property.CurrentValue);
                            }
                            else
                            {
                                // Other types are converted from the stored value's string form;
                                // for example, "True" read as bool gives true.
                                value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(property.CurrentValueByType.ToString());
                            }

                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Created on demand, because the field is not serialized and is null after
                        // deserialization.
                        if (logger == null)
                        {
                            logger = LogManager.GetLogger(nameof(EntityBase));
                        }

                        logger.Error(ex, $"Error in TryGetValue {ex.Message}. Trying to convert {property?.CurrentValueByType} to {typeof(T).FullName}");
                    }
                }
            }

            // A missing key, a null value or a failed conversion all give default(T) and false.
            value = default(T);
            return false;
        }

        /// <summary>
        ///     Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Validates this instance.
        /// </summary>
        /// <returns></returns>
        protected virtual bool Validate()
        {
            // Guid.Empty is the only invalid state here.
            return Guid != System.Guid.Empty;
        }

        /// <summary>
        /// Applies the properties changes.
        /// </summary>
        /// <param name="modelProperty">The model property.</param>
        private static void ApplyChange(ModelProperty modelProperty)
        {
            modelProperty.ApplyChanges();
        }
    }
}
