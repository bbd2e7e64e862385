using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base for property pages shown in the property grid: the global/local value commands its
    /// context menu binds to, the property level of each property, and the model properties the
    /// page edits.
    /// </summary>
    public abstract class PropertiesViewModelBase : PropertyGridViewModelBase
    {
        protected PropertiesViewModelBase(ISignalBus signalBus, IClipboardService clipboardService, ICloneService cloneService)
        {
            SignalBus = signalBus;
            ClipboardService = clipboardService;
            CloneService = cloneService;
        }

        [Browsable(false)]
        public ICommand MakeGlobalValueCommand { get; protected set; }

        [Browsable(false)]
        public ICommand ForceGlobalValueCommand { get; protected set; }

        [Browsable(false)]
        public ICommand ClearGlobalValueCommand { get; protected set; }

        [Browsable(false)]
        public ICommand ClearLocalValueCommand { get; protected set; }

        [Browsable(false)]
        public ICommand SyncToPrimaryCommand { get; protected set; }

        protected ISignalBus SignalBus { get; }

        protected IClipboardService ClipboardService { get; }

        protected ICloneService CloneService { get; }

        /// <summary>
        /// A fixed identifier per kind of property page.
        /// </summary>
        protected abstract string IdentifierString { get; }

        public abstract PropertyLevel GetPropertyLevel(string propertyName);

        protected abstract Type GetModelType();

        protected abstract IEnumerable<ModelProperty> GetProperties();

        protected abstract void SetProperties(List<ModelProperty> modelProperties);
    }
}
