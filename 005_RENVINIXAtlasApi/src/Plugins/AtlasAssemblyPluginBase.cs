using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RENVINIX.Atlas.Api.Plugins
{
    /// <summary>
    /// Base class to be used by Atlas plugins that are bound to an assembly
    /// </summary>
    public abstract class AtlasAssemblyPluginBase : AtlasPluginBase
    {
        private readonly string displayName;
        private readonly string name;

        /// <summary>
        /// Constructor initializing an instance of this from an assembly specified by the passed <paramref name="sourceType"/>
        /// </summary>
        /// <param name="pluginVersion">The version manager</param>
        /// <param name="assemblyInfoProvider">The assembly information provider</param>
        /// <param name="sourceType">The type to use for initialisation</param>
        protected AtlasAssemblyPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, Type sourceType = null)
            : base(pluginVersion, assemblyInfoProvider)
        {
            // Metadata comes from the assembly that declares sourceType when one is passed,
            // otherwise from the assembly of the concrete plugin type, not this base class.
            var assembly = Assembly.GetAssembly(sourceType ?? GetType());
            name = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true)
                .OfType<AssemblyTitleAttribute>()
                .Select(attribute => attribute.Title)
                .FirstOrDefault();

            // Title, description and GUID attributes are all mandatory; a plugin assembly without
            // any of them fails here, at construction.
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidDataException("Title attribute is not specified for the assembly.");
            }

            displayName = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true)
                .OfType<AssemblyDescriptionAttribute>()
                .Select(attribute => attribute.Description)
                .FirstOrDefault();

            if (string.IsNullOrEmpty(displayName))
            {
                throw new InvalidDataException("Description attribute is not specified for the assembly.");
            }

            // Guid.Parse throws FormatException for a malformed attribute value; a missing
            // attribute yields Guid.Empty, which the check below rejects.
            Identifier = assembly.GetCustomAttributes(typeof(GuidAttribute), true)
                .OfType<GuidAttribute>()
                .Select(attribute => Guid.Parse(attribute.Value))
                .FirstOrDefault();

            if (Identifier == default(Guid))
            {
                throw new InvalidDataException("Guid attribute is not specified for the assembly.");
            }
        }

        /// <inheritdoc />
        public sealed override string DisplayName
        {
            get => displayName;
            // Name and display name are fixed by the assembly attributes, so derived classes
            // cannot assign them.
            protected set => throw new NotSupportedException();
        }

        /// <inheritdoc />
        public sealed override System.Guid Identifier { get; }

        /// <inheritdoc />
        public sealed override string Name
        {
            get => name;
            protected set => throw new NotSupportedException();
        }
    }
}
