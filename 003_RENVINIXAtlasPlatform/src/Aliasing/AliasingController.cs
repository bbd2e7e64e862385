using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Aliasing
{
    public class AliasingController : IAliasingController
    {
        private readonly AliasingConfiguration configuration;
        private readonly IAliasingConfigurationPersistentService configurationPersintentService;
        private readonly object syncLock = new object();

        /// <summary>
        /// The configuration is loaded once here; later file changes are not picked up.
        /// </summary>
        public AliasingController(IAliasingConfigurationPersistentService configurationPersintentService)
        {
            this.configurationPersintentService = configurationPersintentService;
            configuration = this.configurationPersintentService.Load();
        }

        /// <summary>
        /// Plugs the provided list of session parameters through aliasing engine.
        /// </summary>
        /// <param name="sessionParameters">The session parameters that should be aliased.</param>
        /// <returns>Cleaned-up <see cref="IParameter"/> list.</returns>
        public IReadOnlyList<IParameter> GetAliasedParameters(IReadOnlyList<IParameter> sessionParameters)
        {
            if (!configuration.Aliases.Any()) return sessionParameters;

            lock (syncLock)
            {
                // Duplicate identifiers keep their first occurrence so the dictionary build cannot
                // throw.
                var resultingParameters = sessionParameters.DistinctBy(s => s.Identifier).ToDictionary(k => k.Identifier, p => p);
                
                // Aliases apply in configured order, so a later alias can act on names an earlier
                // Replace produced.
                foreach (var alias in configuration.Aliases)
                {
                    switch (alias.Mode)
                    {
                        case AliasingMethod.Replace:
                            ApplyReplace(alias.NewName,alias.OriginalNames,resultingParameters);
                            break;
                        case AliasingMethod.Pick:
                            ApplyPick(alias.NewName, alias.OriginalNames, resultingParameters);
                            break;
                        // right now Hide method is being applied in the PlaybackController.
                        default:
                            break;
                    }
                }

                return resultingParameters.Values.ToList();
            }
        }
        
        public void SaveConfiguration()
        {
            this.configurationPersintentService.Save(configuration);
        }

        /// <summary>
        /// Applies the pick algorithm.
        /// </summary>
        /// <remarks>Take first parameter that exists from given original names and return it with virtual parameter appended to identifier.</remarks>
        /// <param name="itemRewritedName">Alias name.</param>
        /// <param name="itemSourceNames">Original names.</param>
        /// <param name="aliasedDictionary">The collection of session parameters.</param>
        private void ApplyPick(string itemRewritedName, List<string> itemSourceNames,
            Dictionary<string, IParameter> aliasedDictionary)
        {
            // take first available parameter
            var existingParameterName = itemSourceNames.FirstOrDefault(aliasedDictionary.ContainsKey);
            if (existingParameterName != null)
            {
                var existingParameter = (Parameter) aliasedDictionary[existingParameterName];

                // modify copy of the parameter and add ":VirtualPicked" to create a new unique parameter identifier to prevent collisions with the same parameter
                var aliasedParameter = CreateAlias(existingParameter, itemRewritedName, ":VirtualPicked");

                // add aliased parameter to final parameter collection
                aliasedDictionary.Add(aliasedParameter.Identifier, aliasedParameter);
            }
        }

        /// <summary>
        /// Applies the replace algorithm.
        /// </summary>
        /// <remarks>Remove all parameters that have original names and aliases them with new name.</remarks>
        /// <param name="itemRewritedName">Alias name.</param>
        /// <param name="itemSourceNames">Original names.</param>
        /// <param name="aliasedDictionary">The collection of session parameters.</param>
        public void ApplyReplace(string itemRewritedName, List<string> itemSourceNames, 
            Dictionary<string, IParameter> aliasedDictionary)
        {
            foreach (var sourceName in itemSourceNames)
            {
                if (aliasedDictionary.ContainsKey(sourceName))
                {
                    var parameterObject = (Parameter) aliasedDictionary[sourceName];

                    var aliasedParameter = CreateAlias(parameterObject, itemRewritedName, parameterObject.ApplicationName);

                    // Two sources from the same application give the same identifier, and the
                    // first one is kept.
                    aliasedDictionary.TryAdd(aliasedParameter.Identifier, aliasedParameter);
                }
            }

            // Every listed source is removed, whether or not it was present; Remove ignores
            // missing keys.
            foreach (var sourceName in itemSourceNames)
            {
                aliasedDictionary.Remove(sourceName);
            }
        }

        /// <summary>
        /// The identifier is "newName:suffix", so renaming "Speed" from app "X" gives "Speed:X".
        /// </summary>
        private IParameter CreateAlias(Parameter originalParameter, string newName, string applicationName)
        {
            var aliasedParameter = new AliasedParameter(originalParameter);
            aliasedParameter.SetAliasingValues(newName, $"{newName}:{applicationName}");
            return aliasedParameter;
        }
    }
}
