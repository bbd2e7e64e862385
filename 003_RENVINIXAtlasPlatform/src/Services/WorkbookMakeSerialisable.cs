/*
 * Walks an entity graph and replaces each property value whose runtime type is not marked
 * serializable with a string from that type's TypeDescriptor converter. The public entry casts the
 * entity to EntityBase and recurses: a Workbook descends into its pages and their displays, and a
 * DisplayContainer into its displays.
 */
using System;
using System.ComponentModel;
using System.Linq;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform.Services
{
    public class WorkbookMakeSerialisable : IMakeSerialisable
    {
        public Type SerialisationType
        {
            get { return typeof(Workbook); }
        }

        public void MakeSerialisable<T>(T entity)
        {
            MakeSurePropertiesAreSerialisable(entity as EntityBase);
        }

        private static void MakeSurePropertiesAreSerialisable(EntityBase entity)
        {
            // Properties with a null current value are skipped, so their original value is left as
            // it is.
            foreach (var modelProperty in entity.Properties.Where(p => p.CurrentValueByType!=null))
            {
                if (!modelProperty.CurrentValueByType.GetType().IsSerializable)
                {
                    string currentValueByType = TypeDescriptor.GetConverter(modelProperty.CurrentValueByType.GetType()).ConvertToString(modelProperty.CurrentValueByType);
                    // The original value is converted whenever the current one is, even if its own
                    // type is serializable; a null original stays null.
                    string originalValueByType = modelProperty.OriginalValueByType == null ? null : TypeDescriptor.GetConverter(modelProperty.OriginalValueByType.GetType()).ConvertToString(modelProperty.OriginalValueByType);
                    modelProperty.CurrentValueByType = currentValueByType;
                    modelProperty.OriginalValueByType = originalValueByType;
                }
            }
            var workbook = entity as Workbook;
            if (workbook != null)
            {
                foreach (var page in workbook.Pages)
                {
                    MakeSurePropertiesAreSerialisable(page);
                    foreach (var display in page.Displays)
                    {
                        MakeSurePropertiesAreSerialisable(display);
                    }
                }
            }

            // This check runs independently of the Workbook branch above.
            var container = entity as DisplayContainer;
            if (container != null)
            {
                foreach (var display in container.Displays)
                {
                    MakeSurePropertiesAreSerialisable(display);
                }
            }
        }
    }
}
