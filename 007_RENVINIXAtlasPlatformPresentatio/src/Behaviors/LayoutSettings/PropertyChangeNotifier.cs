using System;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors.LayoutSettings
{
    /// <summary>
    /// Reports changes to a property on a source object by binding that property one-way into its
    /// own Value property, which raises ValueChanged. This works for properties that have no change
    /// event of their own.
    /// </summary>
    public sealed class PropertyChangeNotifier : DependencyObject, IDisposable
    {
        #region Fields

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(object),
            typeof(PropertyChangeNotifier),
            new FrameworkPropertyMetadata(null, OnPropertyChanged));

        /// <summary>
        /// The source is held weakly. The binding still references the source for as long as it
        /// exists.
        /// </summary>
        private readonly WeakReference propertySource;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PropertyChangeNotifier class.
        /// </summary>
        /// <param name="propertySource">The properties source object.</param>
        /// <param name="path">The path to the property to observe.</param>
        public PropertyChangeNotifier(DependencyObject propertySource, string path)
            : this(propertySource, new PropertyPath(path))
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyChangeNotifier class.
        /// </summary>
        /// <param name="propertySource">The properties source object.</param>
        /// <param name="property">The property to observe.</param>
        public PropertyChangeNotifier(DependencyObject propertySource, DependencyProperty property)
            : this(propertySource, new PropertyPath(property))
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyChangeNotifier class.
        /// </summary>
        /// <param name="propertySource">The properties source object.</param>
        /// <param name="property">The property to observe.</param>
        public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
        {
            if (propertySource == null)
            {
                throw new ArgumentNullException(nameof(propertySource));
            }
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            // The reference is stored before the binding is set up, because setting the binding
            // can already raise ValueChanged.
            this.propertySource = new WeakReference(propertySource);

            var binding = new Binding
            {
                Path = property,
                Mode = BindingMode.OneWay,
                Source = propertySource
            };

            // Setting the binding pushes the current value in at once. No handler can be attached
            // yet, so that first change goes unreported.
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        #endregion

        #region Events

        public event EventHandler ValueChanged;

        #endregion

        #region Properties

        public DependencyObject PropertySource
        {
            get
            {
                try
                {
                    // Returns null once the source has been collected. Callers must check for
                    // null.
                    return propertySource.IsAlive ? (propertySource.Target as DependencyObject) : null;
                }
                catch
                {
                    // Ignore the case where the reference target is garbage collected
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        [System.ComponentModel.Description("Returns / sets the value of the property")]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Bindable(true)]
        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the binding only. ValueChanged handlers stay attached.
        /// </summary>
        public void Dispose()
        {
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        /// <summary>
        /// Fires on every change of the bound value, including the initial transfer from the
        /// binding.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyChangeNotifier notifier = (PropertyChangeNotifier)d;

            if (notifier.ValueChanged != null)
            {
                notifier.ValueChanged(notifier, EventArgs.Empty);
            }
        }

        #endregion
    }
}
