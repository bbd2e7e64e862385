/*
 * Translates the assembly and type names stored in a serialized workbook into the names of types
 * that exist now, then resolves and vets the result before the formatter uses it. BindToType first
 * rewrites renamed namespaces by prefix. It then swaps specific full type names for their current
 * homes. Finally it loads the type from an assembly-qualified string and checks it against the
 * allow rule of TypeNameChangeSerializationBinder.
 */
using System.Runtime.Serialization;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    internal sealed class TypeNameChangeDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// The steps run in a fixed order because the switch cases are written with names the
        /// prefix rewrite produces. For example,
        /// "RENVINIX.Atlas.ThirdParty.Controls.CommonDisplayProperties.DisplayPropertyOptions+GridDisplayMode"
        /// first becomes the Plugins.Controls name, and only then matches its case.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            //Type specified has ThirdParty in the name, but the project that it is defined
            //does not.
            //RENVINIX.Atlas.ThirdParty.Controls
            if (assemblyName.StartsWith("RENVINIX.Atlas.ThirdParty.Controls", System.StringComparison.Ordinal))
            {
                // This branch must be tested before the general ThirdParty one, which would
                // otherwise turn the name into "RENVINIX.Atlas.Controls". Replace rewrites every
                // occurrence, so names inside generic arguments in typeName change as well.
                assemblyName = assemblyName.Replace("RENVINIX.Atlas.ThirdParty.Controls", "RENVINIX.Atlas.Plugins.Controls");
                typeName = typeName.Replace("RENVINIX.Atlas.ThirdParty.Controls", "RENVINIX.Atlas.Plugins.Controls");
            }
            else if (assemblyName.StartsWith("RENVINIX.Atlas.ThirdParty.", System.StringComparison.Ordinal))
            {
                assemblyName = assemblyName.Replace("RENVINIX.Atlas.ThirdParty.", "RENVINIX.Atlas.");
                typeName = typeName.Replace("RENVINIX.Atlas.ThirdParty.", "RENVINIX.Atlas.");
            }
            // These are types that are not serializable and therefore have a custom ISerialisable object
            // these object have an additional namespace specified.
            switch (typeName)
            {
                // Cases match the whole type name exactly, with '+' marking a nested type. Setting
                // a bare assemblyName drops any version or key parts the stored name carried.
                case "RENVINIX.Atlas.Api.TraceLineStyle":
                case "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+TraceLineStyle":
                    typeName = "RENVINIX.Atlas.Api.Presentation.TraceLineStyle";
                    assemblyName = "RENVINIX.Atlas.Api.Presentation";
                    break;
                case "RENVINIX.Atlas.Plugins.SummaryDisplay.Models.ParameterStatisticsOptions+DisplayOptions":
                    typeName = "RENVINIX.Atlas.Api.Data.StatisticOption";
                    assemblyName = "RENVINIX.Atlas.Api";
                    break;
                case "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+ParameterZOrder":
                    typeName = "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+ParameterZOrder";
                    assemblyName = "RENVINIX.Atlas.Plugins.Controls";
                    break;
                case "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+GridDisplayMode":
                    typeName = "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+GridDisplayMode";
                    assemblyName = "RENVINIX.Atlas.Plugins.Controls";
                    break;
                case "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+CountdownTimerMode":
                    typeName = "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+CountdownTimerMode";
                    assemblyName = "RENVINIX.Atlas.Plugins.Controls";
                    break;
                case "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+SnapshotFileFormat":
                    typeName = "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions+SnapshotFileFormat";
                    assemblyName = "RENVINIX.Atlas.Plugins.Controls";
                    break;
                case "RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+AutoDataRefreshRatesHz":
                    // Unlike the other DisplayPropertyOptions cases, this one moves to the
                    // presentation assembly rather than PluginDisplayPropertyOptions.
                    typeName = "RENVINIX.Atlas.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions+AutoDataRefreshRatesHz";
                    assemblyName = "RENVINIX.Atlas.Api.Presentation";
                    break;
            }
            // With no throwOnError argument, GetType returns null for a name it cannot resolve
            // instead of throwing.
            var type = System.Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            // Only the program's own types and the framework types its files hold are bound. A
            // name that isn't bound is refused too, since on null the formatter looks it up itself.
            if (type == null || !TypeNameChangeSerializationBinder.IsAllowedType(type))
            {
                // The message shows the rewritten names, not the ones stored in the file.
                throw new SerializationException(string.Format("Type {0}, {1} is not allowed in a workbook.", typeName, assemblyName));
            }
            return type;
        }
    }
}
