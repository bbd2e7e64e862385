/*
 * Checks the data value formatting service resolved from a fresh Autofac container holding only
 * FormattingModule. A conversion is built from a format string with float input and applied to a
 * double; TryFormat returns whether it succeeded and puts the text in its out argument.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using Autofac;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Modules;

public class ValueFormattingTests
{
    private readonly IDataValueFormattingService service;

    public ValueFormattingTests()
    {
        var builder = new ContainerBuilder();
        builder.RegisterModule<FormattingModule>();
        this.service = builder.Build().Resolve<IDataValueFormattingService>();
    }

    /// <summary>
    /// Covers hexadecimal, octal with widths 4 and 10, binary as eight groups of four bits, dotted
    /// address, the L format and standard fixed point; 1.005 with F2 is expected as 1.01.
    /// </summary>
    [Theory]
    [InlineData("{0:X4}", 255.0, "00FF")]
    [InlineData("{0:O4}", 8.0, "0010")]
    [InlineData("{0:O10}", 8.0, "0000000010")]
    [InlineData("{0:B}", 10.0, "0000 0000 0000 0000 0000 0000 0000 1010")]
    [InlineData("{0:I}", 3232235777.0, "192.168.1.1")]
    [InlineData("{0:L}", 65548.0, "AB012")]
    [InlineData("{0:F2}", 1.005, "1.01")]
    public void ValuesAreFormattedByTheCustomFormats(string format, double value, string expected)
    {
        Assert.True(this.service.TryFormat(null, DataValueConversion.Create(format, TransformInputType.Float), value, out var text));
        Assert.Equal(expected, text);
    }

    [Fact]
    public void NoConversionOrAMismatchedFormatIsReportedAsFailure()
    {
        // With no conversion, failure is reported with an empty string rather than null.
        Assert.False(this.service.TryFormat(null, null, 1.0, out var none));
        Assert.Equal(string.Empty, none);
        // {1} refers to a second argument that a single value cannot supply, and that too yields
        // false with an empty string.
        Assert.False(this.service.TryFormat(null, DataValueConversion.Create("{1}", TransformInputType.Float), 1.0, out var bad));
        Assert.Equal(string.Empty, bad);
    }
}
