namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Output parameter settings: machine decoding, display format and limit values.
    /// </summary>
    public interface IFunctionOutputParameterDefinition
    {
        /// <summary>Gets or sets the application group in which to add the output parameter.</summary>
        /// <value>The application group in which to add the output parameter.</value>
        string ApplicationName { get; set; }

        /// <summary>Gets or sets the bit shift to apply to the raw binary data from the machine.</summary>
        /// <value>The bit shift to apply to the raw binary data from the machine.</value>
        short BitShift { get; set; }

        /// <summary>
        /// Byte order used when reading this output from machine data.
        /// </summary>
        ByteOrderType ByteOrder { get; set; }

        /// <summary>Gets or sets the conversion function name used to convert this output to another set of units, e.g. Miles To Kilometers.</summary>
        /// <value>The conversion function name used to convert this output to another set of units, e.g. Miles To Kilometers.</value>
        string ConversionFunctionName { get; set; }

        /// <summary>Gets or sets the value to use to mask off (i.e. ignore) portions of this output provided by the machine, e.g. a bitmask that indicates sensor fitted of 0x0F, would mean that only the 4 LSB bits are the valid sensor state bits.</summary>
        /// <value>The value to use to mask off (i.e. ignore) portions of this output provided by the machine, e.g. a bitmask that indicates sensor fitted of 0x0F, would mean that only the 4 LSB bits are the valid sensor state bits.</value>
        uint DataBitMask { get; set; }

        /// <summary>Gets or sets the user readable description of this output parameter.</summary>
        /// <value>The user readable description of this output parameter.</value>
        string Description { get; set; }

        /// <summary>Gets or sets the bit mask to use to mask off (i.e. ignore) portions of this output provided by the machine, e.g. 0x80 would mean that when the range overflow bit (the MSB) in the raw binary is set to 1, the normal range data within the raw binary, is ignored.</summary>
        /// <value>The bit mask to use to mask off (i.e. ignore) portions of this output provided by the machine, e.g. 0x80 would mean that when the range overflow bit (the MSB) in the raw binary is set to 1, the normal range data within the raw binary, is ignored.</value>
        uint ErrorBitMask { get; set; }

        /// <summary>Gets or sets the C# format specifier to use to display this output, e.g. 0.000 which would always show 4 characters and 3 decimal places, or #.#####E+0 which is exponent (E) notation with 5 decimal places.</summary>
        /// <value>The C# format specifier to use to display this output, e.g. 0.000 which would always show 4 characters and 3 decimal places, or #.#####E+0 which is exponent (E) notation with 5 decimal places.</value>
        string Format { get; set; }

        /// <summary>Gets or sets the format override.</summary>
        /// <value>The format override.</value>
        string FormatOverride { get; set; }

        /// <summary>Gets the identifier.</summary>
        /// <value>The identifier.</value>
        string Identifier { get; }

        /// <summary>Gets the instance identifier.</summary>
        /// <value>The instance identifier.</value>
        System.Guid InstanceIdentifier { get; }

        /// <summary>Gets or sets the maximum value allowed before an error is shown for this output parameter.</summary>
        /// <value>The maximum value allowed before an error is shown for this output parameter.</value>
        string MaximumValue { get; set; }

        /// <summary>Gets or sets the minimum value allowed before an error is shows for this output parameter.</summary>
        /// <value>The minimum value allowed before an error is shows for this output parameter.</value>
        string MinimumValue { get; set; }

        /// <summary>Gets or sets the name.</summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>Gets or sets the value to offset the raw binary from the machine by so that it is presented better in the Atlas UI, e.g. an offset of 256.000 would turn the raw value -128.000 to 128.000.</summary>
        /// <value>The value to offset the raw binary from the machine by so that it is presented better in the Atlas UI, e.g. an offset of 256.000 would turn the raw value -128.000 to 128.000.</value>
        double OffsetValue { get; set; }

        /// <summary>Gets or sets a value indicating whether [show in browser].</summary>
        /// <value><c>true</c> if [show in browser]; otherwise, <c>false</c>.</value>
        bool ShowInBrowser { get; set; }

        /// <summary>Gets or sets the units of this output, e.g. km/h, m.s^-2, deg C.</summary>
        /// <value>The units of this output, e.g. km/h, m.s^-2, deg C.</value>
        string Units { get; set; }

        /// <summary>Gets or sets the warning maximum value, which if exceeded means that a warning is shown.</summary>
        /// <value>The warning maximum value, which if exceeded means that a warning is shown.</value>
        double WarningMaximumValue { get; set; }

        /// <summary>Gets or sets the warning minimum value, which if lower than that displayed, means that a warning is shown.</summary>
        /// <value>The warning minimum value, which if lower than that displayed, means that a warning is shown.</value>
        double WarningMinimumValue { get; set; }
    }
}
