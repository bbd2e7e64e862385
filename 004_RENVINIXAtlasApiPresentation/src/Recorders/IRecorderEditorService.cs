using System;
using System.Windows;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Presentation.Recorders
{
    /// <summary>
    /// Represents a service for retrieving the views and viewmodels for a specified IRecorder
    /// </summary>
    public interface IRecorderEditorService
    {
        /// <summary>
        /// CreateView, CreateViewModel and CreateIcon each look up what was registered for the
        /// recorder.
        /// </summary>
        FrameworkElement CreateView(IRecorder recorder);

        RecorderViewModelBase CreateViewModel(IRecorder recorder);

        FrameworkElement CreateIcon(IRecorder recorder);

        /// <summary>
        /// The id keys the registration; shortName is a short label for the recorder.
        /// </summary>
        void Register<TView, TViewModel>(Guid id, string shortName)
            where TView : FrameworkElement
            where TViewModel : RecorderViewModelBase;
    }
}
