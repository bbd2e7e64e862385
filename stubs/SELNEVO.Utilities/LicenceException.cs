// Stands in for the outside library SELNEVO.Utilities (LicenceException): working replacement.
namespace SELNEVO.Utilities
{
    using System;

    /// <summary>Thrown when a licence check refuses.</summary>
    [Serializable]
    public class LicenceException : Exception
    {
        public LicenceException()
        {
        }

        public LicenceException(string message)
            : base(message)
        {
        }

        public LicenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
