/*
 * Wraps a dependency property change notification in a standard EventArgs so it can be raised
 * through an EventHandler-style event. The wrapped value is set once, in the constructor.
 */
using System;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interactivity.DataHelpers
{
    public class BindingChangedEventArgs : EventArgs
    {
        #region Constructors

        public BindingChangedEventArgs(DependencyPropertyChangedEventArgs e)
        {
            EventArgs = e;
        }
        #endregion

        #region Public Properties

        public DependencyPropertyChangedEventArgs EventArgs { get; private set; }
        #endregion
    }
}
