/*
 * A serializable session record. InstanceIdentifier is a new Guid created for each construction
 * and cannot be set, while the other properties are freely settable.
 */
using System;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    public class SessionModel
    {
        public SessionModel()
        {
            InstanceIdentifier = Guid.NewGuid();
        }

        public string ConnectionString { get; set; }

        public Guid InstanceIdentifier { get; }

        public int Index { get; set; }

        public Guid Key { get; set; }

        public string Name { get; set; }
    }
}
