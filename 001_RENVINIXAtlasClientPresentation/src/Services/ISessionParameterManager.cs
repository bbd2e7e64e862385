/*
 * Disposable manager that adds a container by identifier, returning Added, Pending or Failed.
 */
using System;

namespace RENVINIX.Atlas.Client.Presentation.Services
{
    interface ISessionParameterManager : IDisposable
    {
        DisplayParameterAddedResult AddParameterContainer(string identifier, bool allowDuplicate);
    }
}
