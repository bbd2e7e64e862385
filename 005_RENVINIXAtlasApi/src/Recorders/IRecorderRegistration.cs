/*
 * Registered recorder kind: an Id, a name and the recorder's runtime type.
 */
using System;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorderRegistration
    {
        Guid Id { get; }
        string RecorderName { get; }
        Type RecorderType { get; }
    }
}
