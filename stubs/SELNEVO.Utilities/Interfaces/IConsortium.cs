// Stands in for the outside library SELNEVO.Utilities (Interfaces.IConsortium): working replacement.
namespace SELNEVO.Utilities.Interfaces
{
    /// <summary>A consortium named by a licence.</summary>
    public interface IConsortium
    {
        uint Id { get; }

        string Name { get; }
    }
}
