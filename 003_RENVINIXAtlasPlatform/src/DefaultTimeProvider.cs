/*
 * Supplies ITimeProvider from the system clock, with local time through Now and UTC through
 * UtcNow.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using System;

namespace RENVINIX.Atlas.Platform
{
    [ExcludeFromCodeCoverage]
    internal sealed class DefaultTimeProvider : ITimeProvider
    {
        public DateTime Now => DateTime.Now;
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
