namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A consortium named by the licence.
    /// </summary>
    public interface IConsortium
    {
        uint Id { get; }

        string Name { get; }
    }
}
