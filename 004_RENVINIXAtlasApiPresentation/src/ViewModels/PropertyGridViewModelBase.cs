/*
 * Base for view models shown in a property grid, answering per-property questions about
 * visibility, read-only state, global use and offered values, all overridable by subclasses.
 * Colour properties are offered a shared list of named Atlas system colours built once.
 */
using RENVINIX.Atlas.Api.Core;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    [TypeConverter(typeof(PropertySorter))]
    public abstract class PropertyGridViewModelBase : ViewModelBase, IDynamicPropertyStateProvider
    {
        private static readonly ColourInformation[] AtlasSystemColoursRef;

        /// <summary>
        /// Every property except Name may be made global.
        /// </summary>
        public virtual bool GetPropertyCanMakeGlobal(string propertyName)
        {
            return propertyName != "Name";
        }

        public virtual bool GetPropertyHasStandardValues(string propertyName)
        {
            // Reflection uses the runtime type, so subclass properties are found; Color and enum
            // properties both report standard values.
            var propertyType = this.GetType().GetProperty(propertyName).PropertyType;
            return propertyType == typeof(Color) || propertyType.IsEnum;
        }

        public virtual bool GetPropertyReadOnly(string propertyName)
        {
            return false;
        }

        public virtual bool GetPropertyVisible(string propertyName)
        {
            return true;
        }

        public virtual IEnumerable GetPropertyStandardValues(string propertyName)
        {
            var propertyType = this.GetType().GetProperty(propertyName).PropertyType;
            if (propertyType == typeof(Color))
            {
                // The same shared array is returned to every caller, and enum properties fall
                // through to null.
                return AtlasSystemColoursRef;
            }
            return null;
        }

        public virtual IEnumerable GetPropertyTextConversions()
        {
            return null;
        }

        /// <summary>
        /// Pairs a media colour with the display name that GetName gives it, for listing in the
        /// grid.
        /// </summary>
        public struct ColourInformation
        {
            public ColourInformation(Color color)
            {
                this.Value = color;
                this.Name = color.GetName();
            }

            public string Name { get; private set; }
            public Color Value { get; private set; }
        }

        static PropertyGridViewModelBase()
        {
            // Runs once per type, keeping the order of AtlasSystemColoursOrdered while converting
            // each entry to a media colour.
            AtlasSystemColoursRef = AtlasColors.AtlasSystemColoursOrdered.Select(c => new ColourInformation(c.ToMediaColor())).ToArray();
        }

        protected PropertyGridViewModelBase() { }
    }
}
