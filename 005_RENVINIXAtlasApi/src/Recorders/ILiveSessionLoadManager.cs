/*
 * Loads a live session either from a connection string, session key and recorder Guid, or from a
 * recorder mapping and a recorder; both report success as a bool.
 */
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface ILiveSessionLoadManager
    {
        bool LoadLiveSession(String connectionString, SessionKey sessionKey, Guid recorderGuid);
        bool LoadLiveSession(RecorderMappingModel recorderMappingModel, IRecorder recorder, bool isFirstInstanceOfRecorderMappingInSet);
    }
}
