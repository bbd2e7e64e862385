using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    /// <summary>
    /// Each ProvideValue returns a new command tied to this instance's Mode and Property, unlike
    /// the shared show-window commands.
    /// </summary>
    public class UpdateBindingAndExitEditingCommandExtension : MarkupExtension
    {
        /// <summary>
        /// Commit by default, so the edited value is pushed to the source. Any other Mode reloads
        /// the target and discards the edit.
        /// </summary>
        public UpdateBindingAndExitEditingCommandExtension()
        {
            this.Mode = UpdateMode.Commit;
        }

        public UpdateBindingAndExitEditingCommandExtension(UpdateMode mode, DependencyProperty dependencyProperty)
        {
            this.Mode = mode;
            this.Property = dependencyProperty;
        }

        public DependencyProperty DependencyProperty { get; set; }

        /// <summary>
        /// Gets the UpdateMode being used
        /// </summary>
        public UpdateMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the DependencyProperty whose binding is to be updated
        /// </summary>
        public DependencyProperty Property { get; set; }

        /// <summary>
        /// Provides the command to invoke when the action occurs
        /// </summary>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Wrap a delegate command around a generic delegate method
            return new DelegateCommand<object>(UpdateBindingAndExit);
        }

        /// <summary>
        /// Climbs the logical Parent chain and returns the first TemplatedParent of type T. Returns
        /// null when the chain ends without one.
        /// </summary>
        private static T GetTemplatedParent<T>(FrameworkElement element) where T : FrameworkElement
        {
            if (element != null)
            {
                var parent = element.TemplatedParent as T;
                if (parent == null)
                    parent = GetTemplatedParent<T>(element.Parent as FrameworkElement);
                return parent;
            }
            return null;
        }

        /// <summary>
        /// Perform the update for the BindingExpression
        /// </summary>
        /// <param name="e">Event args</param>
        private void UpdateBindingAndExit(object e)
        {
            // The command parameter must be a non-null FrameworkElement; anything else throws.
            FrameworkElement element = (FrameworkElement)e;
            BindingExpression be = element.GetBindingExpression(this.Property);

            // is this a valid Binding Expression?
            if (be != null)
            {
                // what mode is this binding in?
                if (this.Mode == UpdateMode.Commit)
                {
                    be.UpdateSource(); // commit
                }
                else
                {
                    be.UpdateTarget(); // refresh
                }
            }

            // Restores the template InPlaceEditBehaviour kept, which ends the edit even when no
            // binding expression was found.
            ContentPresenter presenter = GetTemplatedParent<ContentPresenter>(element);
            if (presenter is not null)
            {
                presenter.ContentTemplate = InPlaceEditBehaviour.GetOriginalTemplate(presenter);
            }
        }
    }
}
