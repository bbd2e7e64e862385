/*
 * Holds a consortium's name and numeric id as get-only values, copied once from a source
 * consortium or given directly; the adapter does not read the source again.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    public sealed class ConsortiumAdapter : IConsortium
    {
        public ConsortiumAdapter(SELNEVO.Utilities.Interfaces.IConsortium consortium)
        {
            this.Name = consortium.Name;
            this.Id = consortium.Id;
        }

        public ConsortiumAdapter(string name, uint id)
        {
            this.Name = name;
            this.Id = id;
        }

        public uint Id { get; }

        public string Name { get; }
    }
}
