/*
 * Pairs a display type with a property name, both set once in the constructor and exposed through
 * get-only properties.
 */
using System;

namespace RENVINIX.Atlas.Api.Data
{
    public sealed class DisplayPropertyChangedDetails
    {
        public DisplayPropertyChangedDetails(String displayType, String propertyName)
        {
            this.DisplayType = displayType;
            this.PropertyName = propertyName;
        }

        public String DisplayType
        {
            get;
        }

        public String PropertyName
        {
            get;
        }
    }
}
