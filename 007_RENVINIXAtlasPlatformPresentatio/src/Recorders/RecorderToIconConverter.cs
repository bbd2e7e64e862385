/*
 * One-way converter that turns a bound recorder into its short-name icon through the recorder
 * editor service. The service is resolved from the service locator lazily, on the first
 * conversion, and is shared by all instances.
 */
using System;
using System.Globalization;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Recorders;
using RENVINIX.Atlas.Api.Recorders;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders
{
    public class RecorderToIconConverter
        : OneWayValueConverterBase
    {
        private static readonly Lazy<IRecorderEditorService> RecorderEditorService
            = new Lazy<IRecorderEditorService>(ServiceLocator.Resolve<IRecorderEditorService>);

        #region OneWayValueConverterBase Overrides

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not IRecorder are passed to CreateIcon as null.
            return RecorderEditorService.Value.CreateIcon(value as IRecorder);
        }

        #endregion OneWayValueConverterBase Overrides
    }
}
