/*
 * Holds one editable key and value pair for dialogs. Each setter goes through SetProperty from
 * ViewModelBase, so bound views can be told when Key or Value changes.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    using RENVINIX.Atlas.Api.Presentation.ViewModels;
    using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

    internal sealed class ExtraParameterViewModel : ViewModelBase, IExtraParameterViewModel
    {
        private string key;
        private string value;

        public ExtraParameterViewModel(string key, string value)
        {
            // The constructor assigns through the property setters, so initial values also pass
            // through SetProperty.
            this.Key = key;
            this.Value = value;
        }

        public string Key
        {
            get
            {
                return this.key;
            }

            set
            {
                this.SetProperty(ref this.key, value, nameof(this.Key));
            }
        }

        public string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.SetProperty(ref this.value, value, nameof(this.Value));
            }
        }
    }
}
