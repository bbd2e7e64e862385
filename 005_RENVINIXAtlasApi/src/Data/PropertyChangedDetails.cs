/*
 * Pairs an identifier with a property name. Both are fixed at construction, exposed read-only, and
 * neither string is checked.
 */
using System;

namespace RENVINIX.Atlas.Api.Data
{
    public sealed class PropertyChangedDetails
    {
        public PropertyChangedDetails(String identifier,
                                      String propertyName)
        {
            this.Identifier = identifier;
            this.PropertyName = propertyName;
        }

        public String Identifier
        {
            get;
        }

        public String PropertyName
        {
            get;
        }
    }
}
