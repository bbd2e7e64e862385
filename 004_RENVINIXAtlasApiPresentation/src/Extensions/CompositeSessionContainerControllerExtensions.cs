using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Presentation.Extensions
{
    /// <summary>
    /// Used to generate a composite session container set description.
    /// </summary>
    public static class CompositeSessionContainerControllerExtensions
    {
        private const int MaximumSessionNameLength = 35;

        /// <summary>
        /// Method to generate a composite session container description.
        /// </summary>
        /// <param name="compositeSessionContainer">Composite session container used to generate description.</param>
        /// <returns>String value used to describe composite session container.</returns>
        public static string GenerateSetDescription(this ICompositeSessionContainerController compositeSessionContainer)
        {
            var setDescription = $"{compositeSessionContainer.SetNumber}: {compositeSessionContainer.Alias}";

            if (compositeSessionContainer.PrimaryCompositeSession != null)
            {
                setDescription += $" - {compositeSessionContainer.PrimaryCompositeSession.Identifier}";

                // Only a description that carries the primary session identifier is shortened;
                // alias-only text is returned at any length.
                if (setDescription.Length > MaximumSessionNameLength)
                {
                    // Cuts to 32 characters and adds "...", so the result is at most 35
                    // characters, the same as MaximumSessionNameLength. Trimming can make it
                    // shorter.
                    setDescription = $"{setDescription.Substring(0, 32).Trim()}...";
                }
            }

            return setDescription;
        }
    }
}
