using RENVINIX.Atlas.Api.Presentation.Displays;
using System;
using System.Windows.Media;

namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// Represents the view model of all the Atlas Parameter Properties - extended by Presentation clients
    /// to add provide access to user controllable features.
    /// </summary>
    public interface IParameterPropertiesViewModel
    {
        /// <summary>
        /// Triggered when the name is changed.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        /// <summary>
        /// Gets the application name.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Gets the BitShift.
        /// </summary>
        short BitShift { get; }

        /// <summary>
        /// Gets the BitShiftDirection.
        /// </summary>
        string BitShiftDirection { get; }

        /// <summary>
        /// Gets the ByteOrder.
        /// </summary>
        string ByteOrder { get; }

        /// <summary>
        /// Gets or Sets the Color.
        /// </summary>
        Color Color { get; set; }

        /// <summary>
        /// Gets the ConversionFunctionName.
        /// </summary>
        string ConversionFunctionName { get; }

        /// <summary>
        /// Gets the DataBitMask.
        /// </summary>
        string DataBitMask { get; }

        /// <summary>
        /// Gets the DataSource.
        /// </summary>
        string DataSource { get; }

        /// <summary>
        /// Gets the DataType.
        /// </summary>
        string DataType { get; }

        /// <summary>
        /// Gets the DefaultColor.
        /// </summary>
        Color DefaultColor { get; }

        /// <summary>
        /// Gets the ErrorBitMask.
        /// </summary>
        string ErrorBitMask { get; }

        /// <summary>
        /// Gets the FDL Function Code.
        /// </summary>
        string FdlFunctionCode { get; }

        /// <summary>
        /// Gets the chart description or full description
        /// </summary>
        string FullDescription { get; }

        /// <summary>
        /// Gets the Identifier.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets whether the Parameter is a function.
        /// </summary>
        bool IsFunction { get; }

        /// <summary>
        /// Gets whether the Parameter is virtual.
        /// </summary>
        bool IsVirtualParameter { get; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Get the minimum property level based on control data context
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The minimum property level.</returns>
        PropertyLevel GetPropertyLevel(string propertyName);
    }
}
