/*
 * Marks a type that exposes a Guid identifying its instance.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public interface IKeyHandlingSupported
    {
        Guid InstanceIdentifier { get; }
    }
}
