/*
 * Lets the property grid take per-property state from the edited objects themselves: read-only,
 * visibility, standard values, whether a property can be made global, and a property level.
 * Objects supply this by implementing IDynamicPropertyStateProvider or by being parameter or
 * display view models. The factory creates a single-target model, or a merged model when several
 * objects are edited together. The merged model only reports a state when all targets agree, reads
 * and writes values by reflection on parameter view models, and takes value templates from the
 * editors only when they all share one type. After a "Value" change, both models raise follow-up
 * notifications for dependent properties, with a flag that stops them from running again while
 * already running.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using RENVINIX.Atlas.Api;

using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;
using RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid.Models
{
    /// <summary>
    /// Model for a property of one target object; every state query asks the target when it is an
    /// IDynamicPropertyStateProvider, otherwise it falls back to the base class or a fixed default.
    /// </summary>
    internal sealed class AtlasPropertyModel : PropertyDescriptorPropertyModel, IAtlasPropertyModel
    {
        /// <summary>
        /// Set while OnPropertyChanged raises its follow-up notifications, so a nested "Value"
        /// change raised by a listener does not run the follow-up block again.
        /// </summary>
        private bool isUpdating;

        public AtlasPropertyModel(object target, PropertyDescriptor propertyDescriptor) : base(target, propertyDescriptor) { }

        public bool CanMakeGlobal
        {
            get
            {
                if (Target is IDynamicPropertyStateProvider p)
                {
                    return p.GetPropertyCanMakeGlobal(Name);
                }
                // Targets without a provider allow every property to be made global.
                return true;
            }
        }

        public override bool HasStandardValues
        {
            get
            {
                if (Target is IDynamicPropertyStateProvider p)
                {
                    return p.GetPropertyHasStandardValues(Name);
                }
                return base.HasStandardValues;
            }
        }

        protected override bool IsValueReadOnlyCore
        {
            get
            {
                if (Target is IDynamicPropertyStateProvider p)
                {
                    return p.GetPropertyReadOnly(Name);
                }
                return base.IsValueReadOnlyCore;
            }
        }

        public bool IsVisible
        {
            get
            {
                if (Target is IDynamicPropertyStateProvider p)
                {
                    return p.GetPropertyVisible(Name);
                }
                return true;
            }
        }

        /// <summary>
        /// Parameter view models are checked before display view models; any other target reports
        /// Normal.
        /// </summary>
        public Api.PropertyLevel PropertyLevel
        {
            get
            {
                if (Target is ParameterPropertiesViewModelBase parameterVm)
                {
                    return parameterVm.GetPropertyLevel(Name);
                }
                else if (Target is DisplayPropertiesViewModelBase displayVm)
                {
                    return displayVm.GetPropertyLevel(Name);
                }

                return Api.PropertyLevel.Normal;
            }
        }

        protected override IEnumerable StandardValuesCore
        {
            get
            {
                // The text-conversion list wins even when the provider reports no standard values
                // for this property.
                if (Target is IDynamicPropertyStateProvider p)
                {
                    // Check for our text conversion first, as we don't have an attribute set.
                    if (Converter is TextConversionConverter)
                    {
                        return p.GetPropertyTextConversions();
                    }
                    if (p.GetPropertyHasStandardValues(Name))
                    {
                        return p.GetPropertyStandardValues(Name);
                    }
                }
                return base.StandardValuesCore;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Invoke runs the base notification synchronously on the UI dispatcher, so bound grid
            // elements update on the thread that owns them and the caller waits until that is
            // done.
            Application.Current.Dispatcher.Invoke(delegate { base.OnPropertyChanged(e); });
            
            // The notifications raised below carry other property names and come back through this
            // override; this check makes them return straight away.
            if (isUpdating || e.PropertyName != "Value")
            {
                return;
            }

            try
            {
                isUpdating = true;
                // Pretty much hook our property level to the ReadOnly property.
                if (IsModified)
                {
                    NotifyPropertyChanged(nameof(Api.PropertyLevel));
                }

                if (Target is IDynamicPropertyStateProvider p)
                {
                    // The provider may make read-only state depend on the new value, so both
                    // IsValueReadOnly and IsReadOnly are re-announced.
                    InvalidateIsReadOnly();

                    // Only invalidate if the property has standard values.
                    if (p.GetPropertyHasStandardValues(Name))
                    {
                        InvalidateStandardValues();
                    }
                }
            }
            finally
            {
                // Cleared in finally so an exception from a handler cannot leave notifications
                // switched off for good.
                isUpdating = false;
            }
        }

        private void InvalidateIsReadOnly()
        {
            this.NotifyPropertyChanged(nameof(IsValueReadOnly));
            this.NotifyPropertyChanged(nameof(IsReadOnly));
        }

        private void InvalidateStandardValues()
        {
            this.NotifyPropertyChanged(nameof(StandardValues));
            this.NotifyPropertyChanged(nameof(StandardValuesAsStrings));
        }
    }

    /// <summary>
    /// The grid asks this factory for its models, so both Atlas model types are created only here.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class AtlasPropertyModelFactory : TypeDescriptorFactory
    {
        protected override IPropertyModel CreateMergedPropertyModel(System.Collections.Generic.IList<IPropertyModel> propertyModels, IDataFactoryRequest request)
        {
            return new AtlasPropertyModelMerged(propertyModels);
        }

        protected override IPropertyModel CreatePropertyModel(object target, PropertyDescriptor propertyDescriptor, IDataFactoryRequest request)
        {
            return new AtlasPropertyModel(target, propertyDescriptor);
        }
    }

    /// <summary>
    /// Model used when several objects are edited at once; Target is expected to be an object array
    /// holding every edited object.
    /// </summary>
    internal sealed class AtlasPropertyModelMerged : MergedPropertyModel, IAtlasPropertyModel
    {
        /// <summary>
        /// One editor per merged model, in the order given; entries may be null, which turns off
        /// the editor-based template overrides below.
        /// </summary>
        private readonly System.Collections.Generic.List<ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor> propertyEditors;
        private bool isUpdating;

        public AtlasPropertyModelMerged(System.Collections.Generic.IList<IPropertyModel> propertyModels) : base(propertyModels)
        {
            // A null model list becomes an empty list, so GetResultFromPropertyEditor returns its
            // defaults.
            propertyEditors = propertyModels?.Select(m => m.ValuePropertyEditor).ToList() ?? new System.Collections.Generic.List<ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor>();
        }

        public bool CanMakeGlobal
        {
            get
            {
                // Requires all providers to allow it and all merged values to be equal; for
                // example, values 5, 5, 7 give false. If some target is not a provider, the
                // default true is still combined with the equality check.
                return GetResult(p => p.GetPropertyCanMakeGlobal(Name), true) && AllValuesAreTheSame();
            }
        }

        public override bool HasStandardValues
        {
            get
            {
                return GetResult(p => p.GetPropertyHasStandardValues(Name), base.HasStandardValues);
            }
        }

        protected override bool IsValueReadOnlyCore
        {
            get
            {
                return GetResult(p => p.GetPropertyReadOnly(Name), base.IsValueReadOnlyCore);
            }
        }

        public bool IsVisible
        {
            get
            {
                return GetResult(p => p.GetPropertyVisible(Name), true);
            }
        }

        public Api.PropertyLevel PropertyLevel
        {
            get
            {
                // Normal when there are no targets or none of them is a parameter view model.
                if (Target == null || !TargetAsPropertiesViewModelBaseEnumerable().Any())
                {
                    return Api.PropertyLevel.Normal;
                }

                if (TargetAsPropertiesViewModelBaseEnumerable() is System.Collections.Generic.IEnumerable<ParameterPropertiesViewModelBase> targets)
                {
                    Api.PropertyLevel? bestResult = null;
                    // Display view models in the array are dropped by OfType. Example: levels
                    // Normal, Normal give Normal; Normal followed by any other level returns
                    // Varies as soon as the second one is read.
                    foreach (var result in targets.Select(vm => vm.GetPropertyLevel(Name)))
                    {
                        if (!bestResult.HasValue)
                        {
                            bestResult = result;
                        }
                        else if (result != bestResult.Value)
                        {
                            return Api.PropertyLevel.Varies;
                        }
                        else
                        {
                            bestResult = result;
                        }
                    }
                    // bestResult is always set here, because the Any check above guarantees at
                    // least one parameter view model.
                    return bestResult.GetValueOrDefault();
                }
                return Api.PropertyLevel.Normal;
            }
        }

        protected override IEnumerable StandardValuesCore
        {
            get
            {
                // Falls back unless Target is a non-empty array in which every element is a
                // provider.
                if (Target is not object[] targets || !targets.Any() || !targets.All(o => o is IDynamicPropertyStateProvider))
                {
                    return base.StandardValuesCore;
                }

                // Standard values come from the first provider alone; the other providers' lists
                // are not compared.
                var provider = targets.OfType<IDynamicPropertyStateProvider>().First();
                if (Converter is TextConversionConverter)
                {
                    return provider.GetPropertyTextConversions();
                }

                if (provider.GetPropertyHasStandardValues(Name))
                {
                    return provider.GetPropertyStandardValues(Name);
                }

                return base.StandardValuesCore;
            }
        }

        public override object Value
        {
            get
            {
                // It's always a merged bulk editor type, the target will always be an enumerable
                // We still have to use a merged property model, even though we could just do value equality, so that the resource templates are used.
                if (TargetAsPropertiesViewModelBaseEnumerable() is not System.Collections.Generic.IEnumerable<ParameterPropertiesViewModelBase> targets)
                {
                    return null;
                }

                // Traced: values 3, 3 give 3; values 3, 4 give null. Because a null result is
                // replaced by the next value, values null then 4 give 4, so targets lacking the
                // property do not break agreement.
                object result = null;
                foreach (var target in targets)
                {
                    object value = null;
                    // Lookup by Name on each target's runtime type; targets without such a
                    // property contribute null.
                    var prop = target.GetType().GetProperty(Name);
                    if (prop != null)
                    {
                        value = prop.GetValue(target);
                    }

                    if (result == null)
                    {
                        result = value;
                    }
                    else if (!result.Equals(value))
                    {
                        return null;
                    }
                }
                return result;
            }
            set
            {
                if (TargetAsPropertiesViewModelBaseEnumerable() is not System.Collections.Generic.IEnumerable<ParameterPropertiesViewModelBase> targets)
                {
                    return;
                }

                // Writes the same value to each target that has a writable property of this name;
                // targets without one are skipped silently.
                foreach (var target in targets)
                {
                    var prop = target.GetType().GetProperty(Name);
                    if (prop != null && prop.CanWrite)
                    {
                        prop.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// All four template overrides use the first editor's setting only when every editor is
        /// non-null and of the same type; otherwise the base value is used.
        /// </summary>
        protected override DataTemplate ValueTemplateCore
        {
            get
            {
                return GetResultFromPropertyEditor(e => e.ValueTemplate, base.ValueTemplateCore);
            }
        }

        protected override object ValueTemplateKeyCore
        {
            get
            {
                return GetResultFromPropertyEditor(e => e.ValueTemplateKey, base.ValueTemplateKeyCore);
            }
        }

        protected override DefaultValueTemplateKind ValueTemplateKindCore
        {
            get
            {
                return GetResultFromPropertyEditor(e => e.ValueTemplateKind, base.ValueTemplateKindCore);
            }
        }

        protected override System.Windows.Controls.DataTemplateSelector ValueTemplateSelectorCore
        {
            get
            {
                return GetResultFromPropertyEditor(e => e.ValueTemplateSelector, base.ValueTemplateSelectorCore);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Unlike the single-target model, the base notification is raised on the calling
            // thread with no dispatcher hop.
            base.OnPropertyChanged(e);

            if (isUpdating || e.PropertyName != "Value")
            {
                return;
            }

            try
            {
                isUpdating = true;
                // Pretty much hook our property level to the ReadOnly property.
                if (IsModified)
                {
                    NotifyPropertyChanged(nameof(Api.PropertyLevel));
                }

                // Returning here still runs the finally block, so the flag is reset.
                if (Target is not object[] targets || !targets.Any() || !targets.All(o => o is IDynamicPropertyStateProvider))
                {
                    return;
                }

                InvalidateIsReadOnly();

                // Unlike the single-target model, standard values are re-announced only when every
                // provider reports having them.
                if (targets.OfType<IDynamicPropertyStateProvider>().All(p => p.GetPropertyHasStandardValues(Name)))
                {
                    InvalidateStandardValues();
                }
            }
            finally
            {
                isUpdating = false;
            }
        }

        private bool AllValuesAreTheSame()
        {
            // Each value is compared with the first by object.Equals; an empty list gives false.
            return Values.Any() && Values.All(v => object.Equals(Values[0], v));
        }

        /// <summary>
        /// Example: two editors of one type return getResult for the first; a null entry or mixed
        /// types return defaultResult.
        /// </summary>
        private T GetResultFromPropertyEditor<T>(Func<ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor, T> getResult, T defaultResult = default(T))
        {
            if (propertyEditors.Any())
            {
                var propertyEditor = propertyEditors.First();
                if (propertyEditors.All(e => e != null && e.GetType() == propertyEditor.GetType()))
                {
                    return getResult(propertyEditor);
                }
            }
            return defaultResult;
        }

        /// <summary>
        /// True only if every provider satisfies the predicate; for read-only, one editable target
        /// makes the merged property editable.
        /// </summary>
        private bool GetResult(Func<IDynamicPropertyStateProvider, bool> predicate, bool defaultResult = false)
        {
            if (Target is not object[] targets || !targets.Any() || !targets.All(o => o is IDynamicPropertyStateProvider))
            {
                return defaultResult;
            }

            return targets.OfType<IDynamicPropertyStateProvider>().All(predicate);
        }

        private void InvalidateIsReadOnly()
        {
            this.NotifyPropertyChanged(nameof(IsValueReadOnly));
            this.NotifyPropertyChanged(nameof(IsReadOnly));
        }

        private void InvalidateStandardValues()
        {
            this.NotifyPropertyChanged(nameof(StandardValues));
            this.NotifyPropertyChanged(nameof(StandardValuesAsStrings));
        }

        /// <summary>
        /// Returns null when Target is not an object array; elements that are not parameter view
        /// models are filtered out.
        /// </summary>
        private System.Collections.Generic.IEnumerable<ParameterPropertiesViewModelBase> TargetAsPropertiesViewModelBaseEnumerable()
        {
            if (Target is not object[] targets)
            {
                return null;
            }

            return targets.OfType<ParameterPropertiesViewModelBase>();
        }
    }
}
