/*
 * Checks how objects are written to and read from files, how stored type names are bound back to
 * types, and how printf-style format strings become .NET composite formats. Tests that need
 * services build their own PlatformContainer, resolve IFileSerializer or IFormatStringConverter
 * from it and dispose it at the end; the binder and JSON adapter tests create those classes
 * directly. The round-trip tests register a JSON adapter factory as the default before writing.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Platform.FileSystem;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class FileSerializerAndFormatTests
    {
        [Fact]
        public void WorkbookIsWrittenCompressedAndReadBackThroughTheJsonAdapter()
        {
            using (var platform = new PlatformContainer())
            {
                var serializer = platform.Resolve<IFileSerializer>();
                serializer.RegisterDefaultFormatAdapter(() => platform.Resolve<IJsonFormatAdapter>());
                var file = Path.Combine(platform.Root, "Lap.atlasbook");
                var workbook = new Dictionary<string, List<double>> { ["vCar"] = new List<double> { 1.5, 2.5 } };

                serializer.Serialize(file, workbook);

                var bytes = File.ReadAllBytes(file);
                // The leading two bytes are checked against a fixed pair, so a file written as
                // plain JSON text, which would start with '{', fails here before the read-back is
                // compared.
                Assert.Equal(new byte[] { 0x1F, 0x8B }, new[] { bytes[0], bytes[1] });
                Assert.Equal(workbook["vCar"], serializer.Deserialize<Dictionary<string, List<double>>>(file)["vCar"]);
            }
        }

        [Fact]
        public void AFileNamingATypeTheProgramsFilesNeverHoldIsRefusedWhileAWorkbookStillLoads()
        {
            using (var platform = new PlatformContainer())
            {
                var serializer = platform.Resolve<IFileSerializer>();
                serializer.RegisterDefaultFormatAdapter(() => platform.Resolve<IJsonFormatAdapter>());
                var file = Path.Combine(platform.Root, "Race.atlasbook");
                var workbook = new Workbook { Title = "Race" };
                workbook.SetValue("Laps", new List<double> { 81.2, 80.9 });
                workbook.SetValue("Sectors", new Dictionary<string, int> { ["S1"] = 1 });
                workbook.SetValue("Colours", new[] { AtlasColor.Default });
                workbook.SetValue("Layout", new byte[] { 1, 2 });

                serializer.Serialize(file, workbook);
                var loaded = serializer.Deserialize<Workbook>(file);
                Assert.Equal(workbook.GetValue<List<double>>("Laps"), loaded.GetValue<List<double>>("Laps"));
                Assert.Equal(1, loaded.GetValue<Dictionary<string, int>>("Sectors")["S1"]);
                Assert.Equal(new[] { AtlasColor.Default }, loaded.GetValue<AtlasColor[]>("Colours"));
                Assert.Equal(new byte[] { 1, 2 }, loaded.GetValue<byte[]>("Layout"));

                // The file is then replaced by hand-written JSON whose property value carries a
                // $type naming StringBuilder, which none of the workbook's values use; the read
                // must end in the workbook exception instead of building that object.
                File.WriteAllText(file, "{\"Title\":\"Race\",\"Properties\":[{\"PropertyName\":\"Note\",\"CurrentValueByType\":{\"$type\":\"System.Text.StringBuilder, mscorlib\"}}]}");
                Assert.Throws<AtlasWorkbookDeserialisationException>(() => serializer.Deserialize<Workbook>(file));
            }
        }

        [Fact]
        public void TheBinaryWorkbookBinderRefusesTypesTheProgramsFilesNeverHold()
        {
            var binder = new TypeNameChangeDeserializationBinder();
            // A Workbook name under another assembly and namespace binds to the current Workbook,
            // and a generic list written with mscorlib names binds to List<double>.
            Assert.Equal(typeof(Workbook), binder.BindToType("RENVINIX.Atlas.ThirdParty.Api", "RENVINIX.Atlas.ThirdParty.Api.Model.Workbook"));
            Assert.Equal(typeof(List<double>), binder.BindToType("mscorlib", "System.Collections.Generic.List`1[[System.Double, mscorlib]]"));
            Assert.Throws<SerializationException>(() => binder.BindToType("mscorlib", "System.Text.StringBuilder"));
        }

        [Fact]
        public void MissingOrUnknownFilesFailWithWorkbookExceptions()
        {
            using (var platform = new PlatformContainer())
            {
                var serializer = platform.Resolve<IFileSerializer>();
                // Assert.Throws needs the exact type, so a missing .atlasbook file must surface as
                // the deserialisation exception and an unknown extension as the serialisation
                // exception, not as a subtype or the error underneath.
                Assert.Throws<AtlasWorkbookDeserialisationException>(() => serializer.Deserialize<object>(Path.Combine(platform.Root, "none.atlasbook")));
                Assert.Throws<AtlasWorkbookSerialisationException>(() => serializer.Serialize(Path.Combine(platform.Root, "a.unknown"), 1));
            }
        }

        [Theory]
        [InlineData("RENVINIX.Atlas.Api.TraceLineStyle, RENVINIX.Atlas.Api", TraceLineStyle.Box)]
        [InlineData("RENVINIX.Atlas.Plugins.Controls.CommonDisplayProperties.DisplayPropertyOptions+TraceLineStyle, RENVINIX.Atlas.Plugins.Controls", TraceLineStyle.Box)]
        [InlineData("RENVINIX.Atlas.Plugins.SummaryDisplay.Models.ParameterStatisticsOptions+DisplayOptions, RENVINIX.Atlas.Plugins.SummaryDisplay", StatisticOption.Mean)]
        public void StoredTraceLineStylesAndStatisticOptionsReadAndWriteAsTheirOwnTypes(string storedTypeName, object expected)
        {
            // The JSON holds the enum's number in $value and a stored type name in $type; all
            // three names must read back as the enum value they were built from.
            var json = "{\"$type\":\"" + storedTypeName + "\",\"$value\":" + (int)expected + "}";
            Assert.Equal(expected, new JsonFormatAdapter().DeserializeObject<object>(new MemoryStream(Encoding.UTF8.GetBytes(json))));

            // The second half writes the value's type to a name with the serialization binder and
            // binds that name back, which must give the same type.
            var binder = new TypeNameChangeSerializationBinder();
            binder.BindToName(expected.GetType(), out var assemblyName, out var typeName);
            Assert.Equal(expected.GetType(), binder.BindToType(assemblyName, typeName));
        }

        [Theory]
        [InlineData("", "{0}")]
        [InlineData("Speed %d km/h", "Speed {0} km/h")]
        [InlineData("%08x", "{0:x8}")]
        [InlineData("%-6x", "{0,-6:x}")]
        [InlineData("%10.3e", "{0,10:e3}")]
        [InlineData("%qIP", "{0:IP}")]
        public void PrintfFormatsBecomeDotNetFormats(string format, string expected)
        {
            using (var platform = new PlatformContainer())
            {
                // Widths become alignments and precisions join the specifier: %10.3e gives
                // {0,10:e3}, the '-' flag in %-6x gives alignment -6, and %08x's zero-padded width
                // 8 becomes the digit count in x8; an empty format converts to plain {0}.
                Assert.True(platform.Resolve<IFormatStringConverter>().TryConvert(format, out var conversion));
                Assert.Equal(expected, conversion.Format);
            }
        }

        [Fact]
        public void FormatWithoutSpecifierIsRefused()
        {
            using (var platform = new PlatformContainer())
            {
                // Text with no % specifier, such as "km/h", is refused with a null conversion,
                // unlike the empty string, which converts.
                Assert.False(platform.Resolve<IFormatStringConverter>().TryConvert("km/h", out var conversion));
                Assert.Null(conversion);
            }
        }
    }
}
