/*
 * Maps the assembly and type names stored in serialized settings to current types, for both
 * Json.NET and the runtime serializers. On reading, BindToType rewrites renamed assembly prefixes,
 * checks TypeMapper for moved types, and otherwise loads the type by name and refuses anything
 * outside an allow-list, caching each answer. On writing, BindToName emits the stored old name for
 * types in NameMapper, so files keep names that BindToType can map back. TypeMapper, NameMapper
 * and the cache are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    // Used to deserialize settings in the cases where there's an assembly name change,
    // due to either move to NetCore, or just moving forward the assembly name.

    internal sealed class TypeNameChangeSerializationBinder : SerializationBinder, ISerializationBinder
    {
        /// <summary>
        /// This prefix also starts with OldThirdPartyAssemblyName, so it must be checked first.
        /// Otherwise "RENVINIX.Atlas.ThirdParty.Controls" would become "RENVINIX.Atlas.Controls" instead of
        /// "RENVINIX.Atlas.Plugins.Controls".
        /// </summary>
        private const string OldControlsAssemblyName = "RENVINIX.Atlas.ThirdParty.Controls";
        private const string NewControlsAssemblyName = "RENVINIX.Atlas.Plugins.Controls";

        private const string OldThirdPartyAssemblyName = "RENVINIX.Atlas.ThirdParty.";
        private const string NewThirdPartyAssemblyName = "RENVINIX.Atlas.";

        /// <summary>
        /// Lets a type name recorded with the .NET Core core library be looked up under the .NET
        /// Framework core library name instead.
        /// </summary>
        private const string NetCoreLibAssemblyName = "System.Private.CoreLib";
        private const string FrameworkMscorlibAssemblyName = "mscorlib";

        /// <summary>
        /// Assemblies of the program's own types, which settings and workbooks may name.
        /// </summary>
        private static readonly string[] ProgramAssemblyPrefixes = { "RENVINIX.Atlas.", "SELNEVO.Core" };

        /// <summary>
        /// Framework types that settings and workbooks hold besides primitives, enums and the
        /// System.Collections.Generic collections.
        /// </summary>
        private static readonly HashSet<Type> FrameworkTypes = new HashSet<Type>
        {
            typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid), typeof(Nullable<>)
        };

        /// <summary>
        /// Keys are stored full type names without assembly; values are current types. Entries
        /// built with Type.GetType are null when that type cannot be loaded.
        /// </summary>
        private static readonly Dictionary<string, Type> TypeMapper;

        /// <summary>
        /// Reverse of TypeMapper, from current type to stored name. Several keys share one type
        /// (TraceLineStyle), so only one of their names is kept.
        /// </summary>
        private static readonly Dictionary<Type, string> NameMapper;

        /// <summary>
        /// Per incoming assembly name, the resolved type for each incoming type name, including
        /// null for names that could not be loaded or were refused, so those are not retried.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, Type>> CachedTypes;

        /// <summary>
        /// NameMapper and the cache must exist before GenerateNameMapper reads TypeMapper, which is
        /// why they are created first.
        /// </summary>
        static TypeNameChangeSerializationBinder()
        {
            NameMapper = new Dictionary<Type, string>();
            CachedTypes = new Dictionary<string, Dictionary<string, Type>>();

            TypeMapper = new Dictionary<string, Type>
            {
                { "RENVINIX.Atlas.Api.TraceLineStyle", typeof(RENVINIX.Atlas.Api.Presentation.TraceLineStyle) },
                { "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+TraceLineStyle", typeof(RENVINIX.Atlas.Api.Presentation.TraceLineStyle) },
                { "RENVINIX.Atlas.Plugins.SummaryDisplay.Models.ParameterStatisticsOptions+DisplayOptions", typeof(RENVINIX.Atlas.Api.Data.StatisticOption) },
                { "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+ParameterZOrder", Type.GetType("RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+ParameterZOrder, RENVINIX.Atlas.Plugins.Controls") },
                { "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+GridDisplayMode", Type.GetType("RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+GridDisplayMode, RENVINIX.Atlas.Plugins.Controls") },
                { "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+CountdownTimerMode", Type.GetType("RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+CountdownTimerMode, RENVINIX.Atlas.Plugins.Controls") },
                { "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+SnapshotFileFormat", Type.GetType("RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+SnapshotFileFormat, RENVINIX.Atlas.Plugins.Controls") },
                { "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+AutoDataRefreshRatesHz", Type.GetType("RENVINIX.Atlas.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions+AutoDataRefreshRatesHz, RENVINIX.Atlas.Api.Presentation") },
                { "RENVINIX.Atlas.Api.AtlasColor", typeof(RENVINIX.Atlas.Api.Core.AtlasColor) },
                { "RENVINIX.Atlas.Api.AtlasColor[]", typeof(RENVINIX.Atlas.Api.Core.AtlasColor[]) },
                { "RENVINIX.Atlas.Api.Data.Sessions.CompositeSessionContainerIdentifier", typeof(RENVINIX.Atlas.Api.Core.Sessions.CompositeSessionContainerIdentifier) },
                { "RENVINIX.Atlas.Api.Data.Sessions.CompositeSessionIdentifier", typeof(RENVINIX.Atlas.Api.Core.Sessions.CompositeSessionIdentifier) },
                { "RENVINIX.Atlas.Api.SessionIdentifier", typeof(RENVINIX.Atlas.Api.Core.Sessions.SessionIdentifier) }
            };

            GenerateNameMapper();
        }
        /// <summary>
        /// Types present in NameMapper are written under their old stored name; every other type
        /// gets its real assembly's simple name and full type name.
        /// </summary>
        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            if (NameMapper.TryGetValue(serializedType, out string newTypeName))
            {
                // The assembly is everything before the last '.', e.g. "RENVINIX.Atlas.Api.AtlasColor"
                // gives "RENVINIX.Atlas.Api".
                assemblyName = newTypeName.Substring(0, newTypeName.LastIndexOf(Type.Delimiter));
                // The full old name is kept as the type name, e.g. "RENVINIX.Atlas.Api.AtlasColor"
                // with assembly "RENVINIX.Atlas.Api", which passes no prefix rewrite on reading
                // and is found again in TypeMapper.
                typeName = newTypeName;
            }
            else
            {
                assemblyName = serializedType.Assembly.GetName().Name;
                typeName = serializedType.FullName;
            }
        }

        /// <summary>
        /// Resolution runs in order: cache, prefix rewrite, TypeMapper, then loading by name with
        /// the allow-list check.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The cache is keyed by the names as received, before any rewriting.
            if (!CachedTypes.TryGetValue(assemblyName, out Dictionary<string, Type> assemblyTypeMap))
            {
                assemblyTypeMap = new Dictionary<string, Type>();
                CachedTypes.Add(assemblyName, assemblyTypeMap);
            }
            else if (assemblyTypeMap.TryGetValue(typeName, out Type cachedType))
            {
                return cachedType;
            }
            string newAssemblyName = assemblyName, newTypeName = typeName;

            // Only the first matching prefix applies; e.g. assembly
            // "RENVINIX.Atlas.ThirdParty.Controls" becomes "RENVINIX.Atlas.Plugins.Controls", not
            // "RENVINIX.Atlas.Controls".
            if (assemblyName.StartsWith(OldControlsAssemblyName, StringComparison.Ordinal))
            {
                newAssemblyName = assemblyName.Replace(OldControlsAssemblyName, NewControlsAssemblyName);
                newTypeName = typeName.Replace(OldControlsAssemblyName, NewControlsAssemblyName);
            }

            else if (assemblyName.StartsWith(OldThirdPartyAssemblyName, StringComparison.Ordinal))
            {
                // Replace swaps every occurrence in the type name, including any assembly names
                // inside generic argument lists.
                newAssemblyName = assemblyName.Replace(OldThirdPartyAssemblyName, NewThirdPartyAssemblyName);
                newTypeName = typeName.Replace(OldThirdPartyAssemblyName, NewThirdPartyAssemblyName);
            }

            else if (assemblyName.StartsWith(NetCoreLibAssemblyName, StringComparison.Ordinal))
            {
                newAssemblyName = assemblyName.Replace(NetCoreLibAssemblyName, FrameworkMscorlibAssemblyName);
                newTypeName = typeName.Replace(NetCoreLibAssemblyName, FrameworkMscorlibAssemblyName);
            }

            // TypeMapper is searched with the rewritten name, and a type found there skips the
            // allow-list check.
            if (!TypeMapper.TryGetValue(newTypeName, out Type targetType))
            {
                // Type.GetType returns null rather than throwing when the named type is not found.
                targetType = Type.GetType(newTypeName + ", " + newAssemblyName);

                // Any other type is refused like one that can't be loaded.
                if (targetType != null && !IsAllowedType(targetType))
                {
                    targetType = null;
                }
            }

            // Stored under the original type name, so the same incoming pair skips every step next
            // time; null results are cached too.
            assemblyTypeMap.Add(typeName, targetType);

            return targetType;
        }

        /// <summary>
        /// True for the program's own types and the framework types its files hold, where every
        /// array element and generic argument must be allowed too.
        /// </summary>
        internal static bool IsAllowedType(Type type)
        {
            // E.g. int? passes because Nullable<> is listed and int is primitive; List<string>
            // passes through its System.Collections.Generic definition and string; any failing
            // element or argument fails the whole type.
            if (type.IsArray)
                return IsAllowedType(type.GetElementType());
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return IsAllowedType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowedType);

            // Program types are recognized by assembly name prefix, not by namespace.
            string assemblyName = type.Assembly.GetName().Name;
            return ProgramAssemblyPrefixes.Any(prefix => assemblyName.StartsWith(prefix, StringComparison.Ordinal))
                || type.IsPrimitive || type.IsEnum || FrameworkTypes.Contains(type)
                || type.Namespace == "System.Collections.Generic";
        }

        private static void GenerateNameMapper()
        {
            // Entries whose type failed to load are skipped, and only the first key met for a type
            // is added, since Add would throw on a repeated type.
            foreach (var typeMap in TypeMapper.Where(typeMap => typeMap.Value != null && !NameMapper.ContainsKey(typeMap.Value)))
                NameMapper.Add(typeMap.Value, typeMap.Key);
        }
    }
}
