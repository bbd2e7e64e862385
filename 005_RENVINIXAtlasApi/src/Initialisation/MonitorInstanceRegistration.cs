/*
 * Holds a Type given at construction, exposed read-only.
 */
using System;

namespace RENVINIX.Atlas.Api.Initialisation
{
    public class MonitorInstanceRegistration
    {
        public MonitorInstanceRegistration(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
