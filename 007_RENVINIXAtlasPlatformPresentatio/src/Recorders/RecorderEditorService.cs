/*
 * Links recorder types to their editor views, view models and short-name icons. Register stores a
 * three-character, upper-case short name for an identifier and registers the view and view model
 * types with the view service under that identifier's string form. The create methods find the
 * type controller whose Type equals the recorder's runtime type and use that controller's Id as
 * the lookup key. CreateView and CreateViewModel also give an unnamed recorder a unique name from
 * its controller before building. CreateIcon returns null unless that controller's Id was
 * registered.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Recorders;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders
{
    internal sealed class RecorderEditorService 
        : IRecorderEditorService
    {
        #region Fields

        private readonly IRecordersService recordersService;
        private readonly IViewService viewService;
        /// <summary>
        /// Maps identifiers to upper-case short names; Register fills it and CreateIcon reads it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, string> registrations = new ConcurrentDictionary<Guid, string>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates an instance of the <see cref="RecorderEditorService"/> class.
        /// </summary>
        /// <param name="recordersService">The <see cref="IRecordersService"/> instance.</param>
        /// <param name="viewService">The <see cref="IViewService"/> instance.</param>
        public RecorderEditorService(IRecordersService recordersService, IViewService viewService)
        {
            this.recordersService = recordersService;
            this.viewService = viewService;
        }

        #endregion Constructors

        #region IRecorderEditorService Members
        
        public FrameworkElement CreateView(IRecorder recorder)
        {
            FrameworkElement element = null;
            // A null recorder, or one whose type has no controller, leaves element null, so the
            // method returns null.
            var controller = GetRelatedTypeController(recorder);

            if (controller != null)
            {
                // The name is set on the recorder itself before the view is created, so the view
                // receives an already named recorder.
                if (string.IsNullOrEmpty(recorder.Name))
                {
                    recorder.Name = controller.GetUniqueRecorderName();
                }

                // The key is the controller Id in string form, matching the key Register passes to
                // the view service.
                element = viewService.CreateView(
                    controller.Id.ToString(),
                    false,
                    new Parameter<IRecorder>(recorder));
            }

            return element;
        }
        
        public RecorderViewModelBase CreateViewModel(IRecorder recorder)
        {
            RecorderViewModelBase element = null;
            var controller = GetRelatedTypeController(recorder);

            if (controller != null)
            {
                if (string.IsNullOrEmpty(recorder.Name))
                {
                    recorder.Name = controller.GetUniqueRecorderName();
                }

                element = viewService.CreateViewModel<RecorderViewModelBase>(
                    controller.Id.ToString(),
                    new Parameter<IRecorder>(recorder));
            }

            return element;
        }

        public FrameworkElement CreateIcon(IRecorder recorder)
        {
            FrameworkElement element = null;
            var controller = GetRelatedTypeController(recorder);
            // An icon needs both a matching controller and a registration for that controller's
            // Id.
            if (controller != null && registrations.TryGetValue(controller.Id, out string shortName))
            {
                // The icon's DataContext is the stored short name; a name registered as "abc"
                // displays as "ABC".
                element = new RecorderIcon { DataContext = shortName };
            }

            return element;
        }

        public void Register<TView, TViewModel>(Guid id, string shortName)
            where TView : FrameworkElement
            where TViewModel : RecorderViewModelBase
        {
            // A duplicate identifier is rejected before the short name is checked.
            if (registrations.ContainsKey(id))
            {
                throw new ArgumentException("Identifier has been already registered.", nameof(id));
            }

            if (shortName == null)
            {
                throw new ArgumentNullException(nameof(shortName));
            }
            // Names such as "ab" or "abcd" are rejected; only exactly three characters are
            // accepted.
            if (string.IsNullOrEmpty(shortName) || shortName.Length != 3)
            {
                throw new ArgumentException("Identifier must be 3 characters long.", nameof(shortName));
            }

            registrations[id] = shortName.ToUpperInvariant();

            viewService.Register<TView, TViewModel>(id.ToString());
        }

        #endregion IRecorderEditorService Members

        #region Private Methods

        private IRecorderTypeController GetRelatedTypeController(IRecorder recorder)
        {
            if (recorder == null)
            {
                return null;
            }

            // Matches the exact runtime type, so a subclass of a controller's type is not matched;
            // the first matching controller wins.
            return recordersService.RecorderTypeControllers.FirstOrDefault(c => c.Type == recorder.GetType());
        }

        #endregion Private Methods
    }
}
