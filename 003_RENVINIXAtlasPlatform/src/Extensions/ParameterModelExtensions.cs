/*
 * Resolves a display property for a parameter by looking first in the parameter's own model, then
 * in the workbook's parameter with the same mapped identifier, then falling back to the given
 * default.
 */
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class ParameterModelExtensions
    {
        public static T GetParameterValue<T>(this ParameterModel currentLevelModel, Workbook workbook, string propertyName, T defaultValue)
        {
            if (currentLevelModel.TryGetValue(propertyName, out T value))
            {
                return value;
            }

            if (workbook is ParameterContainer workbookModel && TryGetParentDisplayModel(workbookModel, propertyName, currentLevelModel.MappedIdentifier, out value))
            {
                return value;
            }

            return defaultValue;
        }

        private static bool TryGetParentDisplayModel<T>(ParameterContainer parentLevelModel, string propertyName, string parameterIdentifier, out T result)
        {
            var parameterCount = parentLevelModel.Parameters.Count;
            for (var i = 0; i < parameterCount; i++)
            {
                var parameter = parentLevelModel.Parameters[i];
                if (parameter.MappedIdentifier == parameterIdentifier)
                {
                    // Only the first parameter with a matching identifier is consulted; if it
                    // lacks the property, the search stops here and returns false.
                    return parameter.TryGetValue(propertyName, out result);
                }
            }

            result = default;
            return false;
        }
    }
}
