// Stands in for the outside library Autofac.Integration.Mef (RegisterComposablePartCatalog):
// working replacement.
namespace Autofac.Integration.Mef
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.ComponentModel.Composition.ReflectionModel;
    using System.Linq;
    using System.Reflection;
    using Autofac.Builder;
    using Autofac.Core;

    public static class RegistrationExtensions
    {
        /// <summary>
        /// Registers every export of every part in the catalog. An export whose contract is its
        /// type's own contract is registered as that type; any other export under its contract
        /// name. A part's imports are resolved from the container the same way when the part is
        /// created. Shared parts (the default) are created once; non-shared parts on every
        /// resolve.
        /// </summary>
        public static void RegisterComposablePartCatalog(this ContainerBuilder builder, ComposablePartCatalog catalog)
        {
            // This stub registers every export as a typed or named Autofac service and fills each
            // import from any matching registration. Autofac's own MEF integration keys exports by
            // contract, exposes them as typed services only when asked, and fills imports only
            // from components marked as exported.
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            if (catalog == null)
            {
                throw new ArgumentNullException(nameof(catalog));
            }

            foreach (var partDefinition in catalog.Parts)
            {
                RegisterPart(builder, partDefinition);
            }
        }

        private static void RegisterPart(ContainerBuilder builder, ComposablePartDefinition partDefinition)
        {
            // The part itself is a keyed component, so all exports of one shared part come from
            // the same part instance.
            var partKey = new object();
            var partRegistration = builder.Register(c => CreatePart(c, partDefinition))
                                          .Keyed<ComposablePart>(partKey);
            if (IsShared(partDefinition))
            {
                partRegistration.SingleInstance();
            }
            else
            {
                partRegistration.InstancePerDependency();
            }

            foreach (var exportDefinition in partDefinition.ExportDefinitions)
            {
                var exportedType = FindExportedType(partDefinition, exportDefinition);
                var exportRegistration = builder.Register(c => c.ResolveKeyed<ComposablePart>(partKey).GetExportedValue(exportDefinition))
                                                .ExternallyOwned();

                if (exportedType != null && exportDefinition.ContractName == AttributedModelServices.GetContractName(exportedType))
                {
                    exportRegistration.As(exportedType);
                }
                else
                {
                    exportRegistration.Named(exportDefinition.ContractName, exportedType ?? typeof(object));
                }
            }
        }

        private static ComposablePart CreatePart(IComponentContext context, ComposablePartDefinition partDefinition)
        {
            var part = partDefinition.CreatePart();

            foreach (var importDefinition in partDefinition.ImportDefinitions)
            {
                var values = ResolveImport(context, partDefinition, importDefinition);
                var metadata = new Dictionary<string, object>();
                if (importDefinition is ContractBasedImportDefinition { RequiredTypeIdentity: not null } contractImport)
                {
                    metadata[CompositionConstants.ExportTypeIdentityMetadataName] = contractImport.RequiredTypeIdentity;
                }

                var exportDefinition = new ExportDefinition(importDefinition.ContractName, metadata);
                var exports = values.Select(value => new Export(exportDefinition, () => value)).ToList();

                if (exports.Count == 0 && importDefinition.Cardinality == ImportCardinality.ExactlyOne)
                {
                    throw new DependencyResolutionException(
                        $"The import '{importDefinition.ContractName}' of part '{partDefinition}' is not registered in the container.");
                }

                part.SetImport(importDefinition, exports);
            }

            part.Activate();
            return part;
        }

        private static IEnumerable<object> ResolveImport(IComponentContext context, ComposablePartDefinition partDefinition, ImportDefinition importDefinition)
        {
            var contractType = FindImportedType(importDefinition) ?? typeof(object);
            Service service = importDefinition.ContractName == AttributedModelServices.GetContractName(contractType)
                                  ? new TypedService(contractType)
                                  : new KeyedService(importDefinition.ContractName, contractType);

            if (importDefinition.Cardinality == ImportCardinality.ZeroOrMore)
            {
                var collectionType = typeof(IEnumerable<>).MakeGenericType(contractType);
                Service collectionService = service is KeyedService keyed
                                                ? new KeyedService(keyed.ServiceKey, collectionType)
                                                : new TypedService(collectionType);
                return ((System.Collections.IEnumerable)context.ResolveService(collectionService)).Cast<object>().ToList();
            }

            return context.TryResolveService(service, out var value) ? new[] { value } : Array.Empty<object>();
        }

        private static bool IsShared(ComposablePartDefinition partDefinition)
        {
            return !partDefinition.Metadata.TryGetValue(CompositionConstants.PartCreationPolicyMetadataName, out var policy)
                   || !(policy is CreationPolicy creationPolicy)
                   || creationPolicy != CreationPolicy.NonShared;
        }

        /// <summary>
        /// The type whose contract identity the export carries: the exporting type or member type
        /// itself, or one of its base types or interfaces.
        /// </summary>
        private static Type FindExportedType(ComposablePartDefinition partDefinition, ExportDefinition exportDefinition)
        {
            if (!exportDefinition.Metadata.TryGetValue(CompositionConstants.ExportTypeIdentityMetadataName, out var identity))
            {
                return null;
            }

            Type memberType;
            try
            {
                var member = ReflectionModelServices.GetExportingMember(exportDefinition).GetAccessors().FirstOrDefault();
                memberType = member switch
                {
                    Type type => type,
                    FieldInfo field => field.FieldType,
                    PropertyInfo property => property.PropertyType,
                    MethodInfo method when method.ReturnType != typeof(void) => method.ReturnType,
                    _ => ReflectionModelServices.GetPartType(partDefinition).Value,
                };
            }
            catch (ArgumentException)
            {
                // Not a part of the attributed model; its export is kept by contract name only.
                return null;
            }

            return SelfAndBases(memberType).FirstOrDefault(t => AttributedModelServices.GetTypeIdentity(t) == (string)identity);
        }

        private static Type FindImportedType(ImportDefinition importDefinition)
        {
            if (!(importDefinition is ContractBasedImportDefinition contractImport) || contractImport.RequiredTypeIdentity == null)
            {
                return null;
            }

            Type importType;
            try
            {
                if (ReflectionModelServices.IsImportingParameter(importDefinition))
                {
                    importType = ReflectionModelServices.GetImportingParameter(importDefinition).Value.ParameterType;
                }
                else
                {
                    var member = ReflectionModelServices.GetImportingMember(importDefinition).GetAccessors().FirstOrDefault();
                    importType = member switch
                    {
                        FieldInfo field => field.FieldType,
                        PropertyInfo property => property.PropertyType,
                        // A property import's accessors are its getter and setter.
                        MethodInfo accessor => accessor.ReturnType != typeof(void) ? accessor.ReturnType : accessor.GetParameters().LastOrDefault()?.ParameterType,
                        _ => null,
                    };
                }
            }
            catch (ArgumentException)
            {
                return null;
            }

            // The contract type sits inside collection and Lazy wrappers, e.g. IEnumerable<Lazy<T>>.
            var candidate = importType;
            while (candidate != null && AttributedModelServices.GetTypeIdentity(candidate) != contractImport.RequiredTypeIdentity)
            {
                candidate = Unwrap(candidate);
            }

            return candidate;
        }

        private static Type Unwrap(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }

            if (!type.IsGenericType)
            {
                return null;
            }

            var definition = type.GetGenericTypeDefinition();
            if (definition == typeof(Lazy<>) || definition == typeof(Lazy<,>) || definition == typeof(IEnumerable<>))
            {
                return type.GetGenericArguments()[0];
            }

            var enumerable = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        private static IEnumerable<Type> SelfAndBases(Type type)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                yield return current;
            }

            foreach (var contract in type.GetInterfaces())
            {
                yield return contract;
            }
        }
    }
}
