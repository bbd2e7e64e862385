/*
 * Presents one parameter's attributes as rows in a property grid, reading each value through
 * IParameterController and writing back only the editable ones: name, units, color, filter, trend,
 * difference and filter frequency. Almost every getter and setter first checks
 * ParameterController.IsAvailable, so that with no parameter the grid shows fallback values and
 * ignores edits. Each edit goes to the controller and then through NotifyPropertyChanged, which
 * raises the change on the immediate dispatcher and also calls NotifyModelPropertiesChanged. Both
 * constructors subscribe to the controller's color, name and model events and snapshot the
 * starting name and color, which Reset restores. Disposal removes the subscriptions. The grid's
 * per-name overrides decide which rows are read-only, which are visible and which offer a pick
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;

using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties
{
    /// <summary>
    /// Abstract base for parameter grids. Both constructors call the virtual SubscribeToEvents and
    /// SyncDefaultValues, so an override runs before the derived constructor's body and must not
    /// depend on fields that body sets.
    /// </summary>
    [DebuggerDisplay("ParameterPropertiesViewModelBase {Name}")]
    public abstract class ParameterPropertiesViewModelBase : PropertyGridViewModelBase, IParameterPropertiesViewModel
    {
        /// <summary>
        /// Property name that GetPropertyHasStandardValues and GetPropertyStandardValues match, so
        /// that row offers FormatStringConverter.SupportedConversions as a fixed pick list.
        /// </summary>
        private const string FormatStringKey = "FormatString";

        /// <summary>
        /// Used only by NotifyPropertyChanged, which sends every change notification through its
        /// ImmediateDispatcher.
        /// </summary>
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        /// <summary>
        /// Carries the BuildFunction message that the FdlFunctionCode setter sends.
        /// </summary>
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Snapshot that SyncDefaultValues takes at construction; ResetColor writes it back.
        /// </summary>
        private Color defaultColor;
        /// <summary>
        /// Snapshot that SyncDefaultValues takes at construction; ResetName writes it back.
        /// </summary>
        private string defaultName;

        /// <summary>
        /// Fields are assigned before SubscribeToEvents and SyncDefaultValues run, because both
        /// read ParameterController.
        /// </summary>
        protected ParameterPropertiesViewModelBase(
            IParameterController parameterController,
            IParameterPropertyService parameterPropertyService,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            ParameterController = parameterController;
            ParameterPropertyService = parameterPropertyService;
            this.signalBus = signalBus;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            SubscribeToEvents();
            SyncDefaultValues();
        }

        /// <summary>
        /// Same setup as the other constructor, except that the signal bus comes from
        /// ServiceLocator rather than from the caller.
        /// </summary>
        protected ParameterPropertiesViewModelBase(
            IParameterController parameterController,
            IParameterPropertyService parameterPropertyService,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            ParameterController = parameterController;
            ParameterPropertyService = parameterPropertyService;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            signalBus = ServiceLocator.Resolve<ISignalBus>();
            SubscribeToEvents();
            SyncDefaultValues();
        }

        /// <summary>
        /// Raised by HandleNameChanged after the controller renames the parameter; the event args
        /// carry only the new name.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        /// <summary>
        /// Listed in GetPropertyReadOnly, so the grid never edits it; it is empty when no parameter
        /// is available.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameApplicationName), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionApplicationName), typeof(PresentationResources))]
        public string ApplicationName => ParameterController.IsAvailable
                                             ? ParameterController.Parameter.ApplicationName
                                             : string.Empty;

        /// <summary>
        /// Read-only in the grid; shows 0 when no parameter is available.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameBitShift), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionBitShift), typeof(PresentationResources))]
        public short BitShift => ParameterController.IsAvailable
                                     ? ParameterController.Parameter.BitShift
                                     : (short)0;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameBitShiftDirection), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionBitShiftDirection), typeof(PresentationResources))]
        public string BitShiftDirection => ParameterController.IsAvailable
                                               ? ParameterController.Parameter.BitShiftDirection
                                               : string.Empty;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameByteOrder), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionByteOrder), typeof(PresentationResources))]
        public string ByteOrder => ParameterController.IsAvailable
                                       ? ParameterController.Parameter.ByteOrder
                                       : string.Empty;

        /// <summary>
        /// Empty when there is no parameter or the controller has no conversion.
        /// MergableProperty(false) keeps this row out of a grid that shows several objects at once.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameConversionFunctionName), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionConversionFunctionName), typeof(PresentationResources))]
        [MergableProperty(false)]
        public string ConversionFunctionName => !ParameterController.IsAvailable || ParameterController?.Conversion == null
                                                    ? string.Empty
                                                    : ParameterController.Conversion.Name;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDataBitMask), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDataBitMask), typeof(PresentationResources))]
        public string DataBitMask => ParameterController.IsAvailable
                                         ? ParameterController.Parameter.DataBitMask
                                         : string.Empty;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDataSource), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDataSource), typeof(PresentationResources))]
        public string DataSource => ParameterController.IsAvailable
                                        ? ParameterController.Parameter.DataSource
                                        : string.Empty;

        /// <summary>
        /// Unlike the other text details, this falls back to null rather than an empty string.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDataType), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDataType), typeof(PresentationResources))]
        public string DataType => ParameterController.IsAvailable
                                      ? ParameterController.Parameter.DataType
                                      : null;

        /// <summary>
        /// Hidden from the grid. It converts the controller's default color to a WPF color and
        /// falls back to default(Color) when no parameter is available.
        /// </summary>
        [Browsable(false)]
        public Color DefaultColor => ParameterController.IsAvailable
                                         ? ParameterController.DefaultColor.ToMediaColor()
                                         : default;

        /// <summary>
        /// Filled only when the parameter is a VirtualParameter; every other parameter, or none,
        /// gives an empty string.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyDefinition), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDefinition), typeof(PresentationResources))]
        public string Definition =>
            ParameterController.IsAvailable && ParameterController.Parameter is VirtualParameter parameter
                ? parameter.Definition
                : string.Empty;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameErrorBitMask), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionErrorBitMask), typeof(PresentationResources))]
        public string ErrorBitMask => ParameterController.IsAvailable
                                          ? ParameterController.Parameter.ErrorBitMask
                                          : string.Empty;

        /// <summary>
        /// Shown only when IsFunction is true (see GetPropertyVisible). It reads code only from
        /// parameters flagged IsFdlFunction.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFdlFunctionCode), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFdlFunctionCode), typeof(PresentationResources))]
        public string FdlFunctionCode
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return string.Empty;
                }

                if (!ParameterController.Parameter.IsFdlFunction)
                {
                    return string.Empty;
                }

                return ParameterController.Parameter.FdlFunctionCode;
            }

            // The setter never writes the controller directly. It asks for the function to be
            // rebuilt over the signal bus and raises no change notification, so the getter keeps
            // returning the parameter's stored code.
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Compares against the getter, so re-entering identical code sends nothing. A
                // parameter that is not an FDL function also ignores the edit.
                if (ParameterController.Parameter.IsFdlFunction && FdlFunctionCode != value)
                {
                    // The message pairs the parameter's name with the new code text.
                    var buildFunction = new BuildFunction(new BuildFunctionMessage(ParameterController.Parameter.Name, value));
                    signalBus.Send(buildFunction);
                }
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryPostProcessing), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFilterFrequency), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFilterFrequency), typeof(PresentationResources))]
        public double FilterFrequency
        {
            // Reads 0.0 with no parameter; the setter likewise ignores edits then.
            get => ParameterController.IsAvailable
                       ? ParameterController.FilterFrequency
                       : 0.0;
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                ParameterController.FilterFrequency = value;
                NotifyPropertyChanged();
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryPostProcessing), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFilterType), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFilterType), typeof(PresentationResources))]
        public FilterType FilterType
        {
            // FilterType.None is shown when no parameter is available.
            get => ParameterController.IsAvailable
                       ? ParameterController.FilterType
                       : FilterType.None;
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // TrendType and IsDifference are refreshed as well, because GetPropertyReadOnly
                // locks TrendType whenever FilterType is not None.
                ParameterController.FilterType = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(TrendType));
                NotifyPropertyChanged(nameof(IsDifference));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryPostProcessing), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.ParameterPropertyShowDifferencesName), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.ParameterPropertyShowDifferencesDescription), typeof(PresentationResources))]
        [Display(Order = 2)]
        public bool IsDifference
        {
            // With no parameter this reads true, not false, while the setter below ignores edits.
            get => !ParameterController.IsAvailable || ParameterController.IsDifference;
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // FilterType and TrendType are re-notified so the grid re-reads their values and
                // their read-only state.
                ParameterController.IsDifference = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(FilterType));
                NotifyPropertyChanged(nameof(TrendType));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFullDescription), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFullDescription), typeof(PresentationResources))]
        [MergableProperty(false)]
        public string FullDescription => ParameterController.IsAvailable ? ParameterController.Parameter.Description : string.Empty;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameIdentifier), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionIdentifier), typeof(PresentationResources))]
        [MergableProperty(false)]
        public string Identifier => ParameterController.IsAvailable ? ParameterController.Identifier : string.Empty;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameIsFunction), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionIsFunction), typeof(PresentationResources))]
        public bool IsFunction => ParameterController.IsAvailable && ParameterController.Parameter.IsFunction;

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryDetails), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameIsVirtualParameter), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionIsVirtualParameter), typeof(PresentationResources))]
        public bool IsVirtualParameter => ParameterController.IsAvailable ? ParameterController.Parameter.IsVirtual : false;

        /// <summary>
        /// Set once in the constructor; every property here reads through it.
        /// </summary>
        [Browsable(false)]
        public IParameterController ParameterController { get; }
        /// <summary>
        /// Used only by GetPropertyLevel.
        /// </summary>
        [Browsable(false)]
        protected IParameterPropertyService ParameterPropertyService { get; }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryPostProcessing), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameTrendType), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionTrendType), typeof(PresentationResources))]
        public TrendType TrendType
        {
            // TrendType.None is shown when no parameter is available.
            get => ParameterController.IsAvailable
                       ? ParameterController.TrendType
                       : TrendType.None;
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Mirror of the FilterType setter: re-notifies FilterType, whose read-only state
                // depends on this value.
                ParameterController.TrendType = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(FilterType));
                NotifyPropertyChanged(nameof(IsDifference));
            }
        }

        /// <summary>
        /// Passes the controller's Model, not the parameter, to the service together with the grid
        /// property name.
        /// </summary>
        public PropertyLevel GetPropertyLevel(string propertyName)
        {
            return ParameterPropertyService.GetParameterPropertyLevel(ParameterController.Model, propertyName);
        }

        public override bool GetPropertyHasStandardValues(string propertyName)
        {
            // Claims a pick list only for FormatStringKey; every other name goes to the base grid.
            if (propertyName == FormatStringKey)
            {
                return true;
            }

            return base.GetPropertyHasStandardValues(propertyName);
        }

        /// <summary>
        /// Decides per property name whether the grid row can be edited; names not handled here
        /// fall through to the base.
        /// </summary>
        public override bool GetPropertyReadOnly(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(ApplicationName):
                case nameof(FullDescription):
                case nameof(BitShift):
                case nameof(DataType):
                case nameof(BitShiftDirection):
                case nameof(ByteOrder):
                case nameof(ConversionFunctionName):
                case nameof(DataBitMask):
                case nameof(DataSource):
                case nameof(Identifier):
                case nameof(IsFunction):
                case nameof(Definition):
                case nameof(ErrorBitMask):
                case nameof(IsVirtualParameter):
                {
                    // Descriptive details from the parameter definition are always read-only.
                    return true;
                }

                // TrendType and FilterType lock each other: once FilterType is not None, TrendType
                // cannot be edited, and the next case does the reverse. Their setters re-notify
                // each other so the lock updates at once.
                case nameof(TrendType):
                {
                    return FilterType != FilterType.None;
                }

                case nameof(FilterType):
                {
                    return TrendType != TrendType.None;
                }

                // IsDifference is editable in the grid while a parameter is available, and
                // read-only otherwise.
                case nameof(IsDifference):
                    return !ParameterController.IsAvailable;
            }

            return base.GetPropertyReadOnly(propertyName);
        }

        /// <summary>
        /// Supplies the pick-list items that GetPropertyHasStandardValues promises for
        /// FormatStringKey.
        /// </summary>
        public override IEnumerable GetPropertyStandardValues(string propertyName)
        {
            if (propertyName == FormatStringKey)
            {
                return FormatStringConverter.SupportedConversions;
            }

            return base.GetPropertyStandardValues(propertyName);
        }

        /// <summary>
        /// Turns each text-lookup entry into a "Key-Value" string; an entry with key 1 and value On
        /// becomes "1-On". Returns null when the conversion is not a TextConversion.
        /// </summary>
        public override IEnumerable GetPropertyTextConversions()
        {
            if (ParameterController.Conversion is TextConversion textConversion)
            {
                // Cast<object> and ToList give a materialized non-generic list rather than a lazy
                // query.
                return textConversion.TextLookupValues.Select(item => (string)$"{item.Key}-{item.Value}").Cast<object>().ToList();
            }

            return null;
        }

        /// <summary>
        /// FdlFunctionCode appears only for parameters that are functions; every other row uses the
        /// base rule.
        /// </summary>
        public override bool GetPropertyVisible(string propertyName)
        {
            if (propertyName == nameof(FdlFunctionCode))
            {
                return IsFunction;
            }

            return base.GetPropertyVisible(propertyName);
        }

        /// <summary>
        /// CallerMemberName fills in the name of the setter that called this. The base notification
        /// is sent through the immediate dispatcher, and model-level change notification follows
        /// each time.
        /// </summary>
        public override void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            dispatcherSchedulerProvider.ImmediateDispatcher.Send(x => { base.NotifyPropertyChanged(propertyName); }, null);
            NotifyModelPropertiesChanged();
        }

        /// <summary>
        /// Color is restored first, then name. Both go through their setters, so nothing happens
        /// when no parameter is available, and an empty snapshot name is ignored.
        /// </summary>
        public virtual void Reset()
        {
            ResetColor();
            ResetName();
        }

        /// <summary>
        /// Assigning Name writes the new value back to the controller and notifies the grid. Only
        /// then is NameChanged re-raised with the new value.
        /// </summary>
        protected void HandleNameChanged(object sender, ValueChangedEventArgs<string> eventArgs)
        {
            Name = eventArgs.NewValue;
            NameChanged?.Invoke(this, new ValueChangedEventArgs<string>(eventArgs.NewValue));
        }

        /// <summary>
        /// Subscriptions are removed before the base releases its resources, so controller events
        /// stop reaching this instance.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Empty by default; subclasses override it to react to the controller's
        /// ModelPropertyChanged, which SubscribeToEvents wires up.
        /// </summary>
        protected virtual void ParameterControllerModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }

        /// <summary>
        /// Overrides that add handlers should call base and mirror each addition in
        /// UnsubscribeFromEvents, or disposal will leave handlers attached.
        /// </summary>
        protected virtual void SubscribeToEvents()
        {
            ParameterController.ColorChanged += HandleColorChanged;
            ParameterController.NameChanged += HandleNameChanged;
            ParameterController.ModelPropertyChanged += ParameterControllerModelPropertyChanged;
        }

        /// <summary>
        /// Reads the controller directly rather than through the guarded Name and Color properties,
        /// so the snapshot holds whatever the controller reports when the instance is constructed.
        /// </summary>
        protected virtual void SyncDefaultValues()
        {
            defaultName = ParameterController.Name;
            defaultColor = ParameterController.Color.ToMediaColor();
        }

        /// <summary>
        /// Removes exactly the three handlers that SubscribeToEvents added.
        /// </summary>
        protected virtual void UnsubscribeFromEvents()
        {
            ParameterController.ColorChanged -= HandleColorChanged;
            ParameterController.NameChanged -= HandleNameChanged;
            ParameterController.ModelPropertyChanged -= ParameterControllerModelPropertyChanged;
        }

        /// <summary>
        /// Goes through the Color setter, which converts the value back to AtlasColor for the
        /// controller and notifies the grid.
        /// </summary>
        private void HandleColorChanged(object sender, ValueChangedEventArgs<AtlasColor> eventArgs)
        {
            Color = eventArgs.NewValue.ToMediaColor();
        }

        private void ResetColor()
        {
            Color = defaultColor;
        }

        private void ResetName()
        {
            Name = defaultName;
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameName), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionName), typeof(PresentationResources))]
        [MergableProperty(false)]
        [Display(Order = 0)]
        public string Name
        {
            // Listed first in the General category by Display(Order = 0), ahead of Units and
            // Color.
            get => ParameterController.IsAvailable ? ParameterController.Name : string.Empty;
            set
            {
                // A null or empty name is ignored, so clearing the cell in the grid leaves the
                // current name in place.
                if (!ParameterController.IsAvailable || string.IsNullOrEmpty(value))
                {
                    return;
                }

                ParameterController.Name = value;
                NotifyPropertyChanged();
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameUnits), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionUnits), typeof(PresentationResources))]
        [MergableProperty(false)]
        [Display(Order = 1)]
        public string Units
        {
            get => ParameterController.IsAvailable ? ParameterController.Units : string.Empty;
            set
            {
                // As with Name, an empty units string is discarded rather than stored.
                if (!ParameterController.IsAvailable || string.IsNullOrEmpty(value))
                {
                    return;
                }

                ParameterController.Units = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Edited with AtlasColorPropertyEditor instead of the grid's default editor.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameColor), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionColor), typeof(PresentationResources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color Color
        {
            // Falls back to AtlasColor.Default converted to a WPF color when no parameter is
            // available.
            get => ParameterController.IsAvailable ? ParameterController.Color.ToMediaColor() : AtlasColor.Default.ToMediaColor();
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Converts the WPF color to AtlasColor before storing it on the controller.
                ParameterController.Color = value.ToAtlasColor();
                NotifyPropertyChanged();
            }
        }
    }
}
