/*
 * Holds an original value, whether a flag is set, and an optional template name, all set once in
 * the constructor and exposed as read-only properties.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public class FlagSetResult
    {
        public FlagSetResult(object? origninalValue, bool isSet, string? templateName)
        {
            OriginalValue = origninalValue;
            IsSet = isSet;
            TemplateName = templateName;
        }

        public bool IsSet { get; }
        public string? TemplateName { get; }
        public object? OriginalValue { get; }
    }
}
