/*
 * Fixed GUIDs that identify the data-statistics refresh and batch-completed signals, returned from
 * each signal's SignalId.
 */
namespace RENVINIX.Atlas.Platform.Data.Request
{
    using System;

    internal static class SignalIds
    {
        public static readonly Guid RequestDataStatisticsRefreshId =
            new Guid("{46612688-A827-43D8-91C9-46392FFFE275}");

        public static readonly Guid BatchDataStatisticsRequestCompletedId =
            new Guid("{AA28D0B9-B75C-4C21-88A8-C53E09AB6297}");
    }
}
