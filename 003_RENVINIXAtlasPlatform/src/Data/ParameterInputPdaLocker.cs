/*
 * Pairs one parameter identifier with one composite PDA adapter, and returns the adapter only when
 * asked with that exact identifier.
 */
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Class indicating which composite pda input parameters should have cached pda.
    /// </summary>
    internal sealed class ParameterInputPdaLocker
    {
        private readonly string key;
        private readonly ICompositePdaAdapter value;

        public ParameterInputPdaLocker(string parameterIdentifier, ICompositePdaAdapter pda)
        {
            key = parameterIdentifier;
            value = pda;
        }

        public bool TryGetPda(string parameterIdentifier, out ICompositePdaAdapter pda)
        {
            // String equality here is ordinal and case-sensitive, and two nulls match, so a null
            // identifier answers a null request.
            var result = key == parameterIdentifier;
            pda = result ? value : null;
            return result;
        }
    }
}
