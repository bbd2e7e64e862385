using RENVINIX.Atlas.Api.Initialisation;

namespace RENVINIX.Atlas.Api.Presentation.Initialisation
{
    /// <summary>
    /// An initialiser that registers views; the presentation initialiser runs these itself rather
    /// than the general initialisation sequence.
    /// </summary>
    public interface IViewRegistrationInitialiser : IInitialise
    {
    }
}
