/*
 * A WPF validation rule that passes when the file system provider, resolved from the service
 * locator on each call, reports a folder at the value's string form.
 */
using System.Globalization;
using System.Windows.Controls;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Validation
{
    public class DirectoryValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value becomes a null path, and FolderExists decides the outcome.
            if (ServiceLocator.Resolve<IFileSystemProvider>().FolderExists(value?.ToString()))
            {
                return new ValidationResult(true, null);
            }

            return new ValidationResult(false, PresentationResources.DirectoryValidationRuleViolationText);
        }
    }
}
