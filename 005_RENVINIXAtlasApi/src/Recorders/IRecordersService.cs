/*
 * Registers recorder types by Guid and name, creates recorders by Guid, lists registrations and
 * type controllers, and reports the assigned containers as ints and the persistence level.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.DataSource;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecordersService
    {
        IReadOnlyList<IRecorderTypeController> RecorderTypeControllers { get; }

        IRecorder CreateRecorder(Guid recorderId);

        IList<int> GetContainersAssigned();

        /// <summary>
        /// T must implement IRecorder, so only recorder types can be registered.
        /// </summary>
        void Register<T>(Guid uniqueId, String recorderName) where T : IRecorder;
        IEnumerable<IRecorderRegistration> GetRegistrations();

        PersistenceLevel PersistenceLevel { get; }
    }
}
