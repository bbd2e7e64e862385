using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Extensions;

public static class DisplayModelExtensions
{
    /// <summary>
    /// Gets the value for the given key in the given displayModel. If there is no value for the key in the displayModel,
    /// the value of the same key within the same DisplayType within the workbook is returned. If there is no value within the workbook,
    /// defaultValue is returned. The key is the propertyName variable.
    /// </summary>
    public static T? GetModelValue<T>(this Display displayModel, Workbook? workbook, T? defaultValue, [CallerMemberName] string propertyName = "")
    {
        if (displayModel.TryGetValue(propertyName, out T? result))
        {
            return result;
        }

        if (workbook is not null && TryGetParentDisplayModel(workbook, propertyName, displayModel.DisplayType, out T? parentResult))
        {
            return parentResult;
        }

        return defaultValue;
    }
    
    /// <summary>
    /// Only the first display of a matching type is consulted. If it lacks the key, later displays
    /// of the same type are not searched.
    /// </summary>
    private static bool TryGetParentDisplayModel<T>(DisplayContainer parentLevelModel, string propertyName, string displayType, out T? result)
    {
        int count = parentLevelModel.Displays.Count;
        for (int i = 0; i < count; i++)
        {
            Display display = parentLevelModel.Displays[i];
            if (display.DisplayType == displayType)
            {
                return display.TryGetValue(propertyName, out result);
            }
        }

        result = default;
        return false;
    }
}
