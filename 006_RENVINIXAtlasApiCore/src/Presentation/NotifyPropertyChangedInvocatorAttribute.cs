using System;

namespace RENVINIX.Atlas.Api.Core.Presentation
{
    /// <summary>
    /// Indicates that passed method is a query method why implementation of INotifyPropertyChanged interface
    /// and this method is used to notify that some property value changed
    /// <para>
    /// The method should be void
    /// with the one parameter. Actual parameter type should be string , but this parameter
    /// should not be explicitly typed as string
    /// </para>
    /// </summary>
    /// <remarks>
    /// <example>
    /// <code>
    /// [NotifyPropertyChangedInvocator]
    /// </code>
    /// </example>
    /// <example>
    /// <code>
    /// class Foo : INotifyPropertyChanged
    /// {
    ///    public event PropertyChangedEventHandler NotifyPropertyChanged;
    ///
    ///    [NotifyPropertyChangedInvocator]
    ///    protected virtual void NotifyChanged(string propertyName) { ... }
    ///    
    ///    string _name;
    ///    public string Name 
    ///    {
    ///        get { return _name; }    
    ///        set { _name = value; NotifyChanged("LastName"); /* Warning */ }        
    ///    }
    /// }  
    /// </code>
    /// Examples of generated notifications:
    /// <list>
    /// <item><c>NotifyChanged("Property")</c></item>
    /// </list>
    /// </example>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotifyPropertyChangedInvocatorAttribute"/> class.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotifyPropertyChangedInvocatorAttribute"/> class.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName)
        {
            // Names the parameter that carries the property name, for methods marked with this
            // attribute.
            this.ParameterName = parameterName;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        /// <value>
        /// The name of the parameter.
        /// </value>
        [CanBeNull]
        public string ParameterName { get; private set; }

        #endregion
    }
}
