using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base for the editor view model of a recorder; the recorder editor service creates it with
    /// the recorder it edits.
    /// </summary>
    public abstract class RecorderViewModelBase : ViewModelBase
    {
        protected RecorderViewModelBase(IRecorder recorder)
        {
            Recorder = recorder;
        }

        public IRecorder Recorder { get; }
    }
}
