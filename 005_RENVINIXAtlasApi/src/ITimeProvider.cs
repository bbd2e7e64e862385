/*
 * Supplies the current local time and UTC time as DateTime values.
 */
using System;

namespace RENVINIX.Atlas.Api;

public interface ITimeProvider
{
    DateTime Now { get; }

    DateTime UtcNow { get; }
}
