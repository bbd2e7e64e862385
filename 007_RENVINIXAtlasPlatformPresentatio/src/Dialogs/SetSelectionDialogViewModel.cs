/*
 * Backs a dialog that asks the user to choose a set. The choices are an optional "new set" entry
 * followed by the display names of the given controllers. Setting either
 * CompositeSessionContainerControllers or NewSetOption rebuilds SetOptions and fills SelectedSet
 * if it is empty. OK closes the dialog with an Ok result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal sealed class SetSelectionDialogViewModel :
        MessageDialogViewModelBase, ISetSelectionDialogViewModel
    {
        private IReadOnlyCollection<ICompositeSessionContainerController> compositeSessionContainerControllers;
        private IList<string> setOptions;

        private bool newSetOption;

        public SetSelectionDialogViewModel()
        {
            OkButtonCommand = new DelegateCommand<IWindow>(ExecuteOkButtonCommand);
        }

        public IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers
        {
            get { return compositeSessionContainerControllers; }
            set
            {
                if (SetProperty(ref compositeSessionContainerControllers, value))
                {
                    // Assigning the controllers rebuilds the options; a null collection
                    // contributes no existing sets.
                    RefreshSetOptions();
                }
            }
        }

        public bool NewSetOption
        {
            get { return newSetOption; }
            set
            {
                // The list is rebuilt only when the flag actually changes.
                if (SetProperty(ref newSetOption, value))
                {
                    RefreshSetOptions();
                }
            }
        }

        public ICommand OkButtonCommand { get; }

        /// <summary>
        /// A plain auto-property, so setting it raises no change notification.
        /// </summary>
        public string SelectedSet { get; set; }

        public IList<string> SetOptions
        {
            get { return setOptions; }
            set { SetProperty(ref setOptions, value); }
        }

        private void ExecuteOkButtonCommand(IWindow owner)
        {
            // Only closes the dialog; the caller reads SelectedSet afterwards.
            CloseWithResult(owner, DialogResult.Ok);
        }

        private void RefreshSetOptions()
        {
            var options = new List<string>();

            // The new-set entry always comes first, so it becomes the default choice when present.
            if (NewSetOption)
            {
                options.Add(PresentationResources.SetSelectionDialogNewSet);
            }

            // Add all the existing sets
            if (CompositeSessionContainerControllers != null)
            {
                // Names keep the collection's order and are not deduplicated. Example:
                // NewSetOption true with sets "A" and "B" gives [new-set label, "A", "B"].
                options.AddRange(CompositeSessionContainerControllers.Select(s => s.DisplayName));
            }

            // SelectedSet stays null if the list is empty, i.e. NewSetOption is false and there
            // are no controllers.
            if (SelectedSet == null)
            {
                SelectedSet = options.FirstOrDefault();
            }

            // Through the property, so a view already bound to the dialog shows the new options.
            SetOptions = options;
        }
    }
}
