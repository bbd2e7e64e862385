/*
 * Answers per property name whether it is visible, read-only, can be made global or has standard
 * values, and supplies those values and text conversions.
 */
using System.Collections;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDynamicPropertyStateProvider
    {
        bool GetPropertyCanMakeGlobal(string propertyName);

        bool GetPropertyHasStandardValues(string propertyName);

        bool GetPropertyReadOnly(string propertyName);

        bool GetPropertyVisible(string propertyName);

        IEnumerable GetPropertyStandardValues(string propertyName);

        IEnumerable GetPropertyTextConversions();
    }
}
