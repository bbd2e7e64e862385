/*
 * Reads and saves view properties keyed by caller name; saving gets both storage and new value.
 */
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Client.Presentation.Displays.Properties
{
    interface IViewPropertiesService
    {
        T ReadProperty<T>(T defaultValue, [CallerMemberName] string propertyName = "");
        void SaveProperty<T>(T storage, T value, [CallerMemberName] string propertyName = "");
    }
}
