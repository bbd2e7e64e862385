/*
 * Contract that builds a load request for one session summary, placing it either by explicit
 * container and composite session identifiers or by a container model.
 */
using System;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionLoadRequestFactory
	{
		/// <summary>
		/// Load strategy defaults to ActiveSet; only this overload takes an append batch
		/// identifier.
		/// </summary>
		ISessionLoadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, ISessionSummary sessionSummary, ISessionLoadRequestContext context, SessionLoadStrategy loadStrategy = SessionLoadStrategy.ActiveSet, Guid appendBatchIdentifier = default(Guid));
		ISessionLoadRequest Create(ISessionSummary sessionSummary, ISessionLoadRequestContext context, CompositeSessionContainerModel compositeSessionContainerModel, SessionLoadStrategy loadStrategy = SessionLoadStrategy.ActiveSet);
	}
}
