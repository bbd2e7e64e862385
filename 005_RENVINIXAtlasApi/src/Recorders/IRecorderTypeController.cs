/*
 * Manages the recorders of one type: lists and adds them, builds one from a settings dictionary,
 * proposes a unique name and removes them all.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorderTypeController
    {
        string Name { get; }
        Type Type { get; }
        Guid Id { get; }
        IList<IRecorder> Recorders { get; }
        void AddRecorder(IRecorder recorder);
        IRecorder LoadRecorder(IDictionary<string, String> recorderSettings);
        string GetUniqueRecorderName();
        void RemoveAllRecorders();
    }
}
