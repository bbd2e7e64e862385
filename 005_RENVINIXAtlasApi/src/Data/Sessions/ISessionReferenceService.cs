/*
 * Contract for turning a composite session into a reference string and parsing text back into a
 * SessionReference, both as try-pattern calls that return success.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionReferenceService
	{
		bool TryGetSessionReferenceString(ICompositeSessionController session, out string sessionReferenceString);
		bool TryParseSessionReference(string sessionReferenceText, ISignalBus signalBus, out SessionReference sessionReference);
	}
}
