using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	/// <summary>
	/// Details of an associated session that are kept so the association can be rebuilt once the
	/// sessions have loaded.
	/// </summary>
	public interface IExtendedAssociateDetail
	{
		string AssociatedGroup { get; }
		string AssociatedName { get; }
		
		/// <summary>
		/// On load the session association relationship must be re-established. As this was created at a later time since the session(s) has been loaded...
		/// We go through linking them up.
		/// </summary>
		SessionKey SessionKey { get; }
		int Version { get; }
	}
}
