/*
 * Copies an extended associate's group, name, session key and version into get-only properties at
 * construction, so later changes to the source are not reflected. The source's AssociateGroup
 * becomes AssociatedGroup here.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using SELNEVO.Core;
using SqlRaceExtendedAssociate = MESL.SqlRace.Domain.ExtendedAssociate;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal sealed class ExtendedAssociateAdapter :
        IExtendedAssociateDetail
    {
        public ExtendedAssociateAdapter(SqlRaceExtendedAssociate extendedAssociate)
        {
            this.AssociatedGroup = extendedAssociate.AssociateGroup;
            this.SessionKey = extendedAssociate.SessionKey;
            this.Version = extendedAssociate.Version;
            this.AssociatedName = extendedAssociate.AssociatedName;
        }

        public string AssociatedGroup { get; }

        public string AssociatedName { get; }

        public SessionKey SessionKey { get; }

        public int Version { get; }
    }
}
