/*
 * Covers parameter search ranking and aliasing. Parameters are built from fakes that answer
 * property names with fixed values, and Set wraps one in a ParameterSet for the filter service.
 * The aliasing tests pass session parameters through an aliasing controller in two ways. Once the
 * configuration is saved to disk and read back by a second container over the same root; once a
 * fake persistence service returns it from Load directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Aliasing;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Tests.Api;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class ParameterSearchAndAliasingTests
    {
        /// <summary>
        /// The identifier joins name and application with a colon, the same form aliases use to
        /// name their sources.
        /// </summary>
        private static IParameterSetSearch Set(string name, string description, string application)
        {
            var parameter = Fake<IParameter>.Create()
                .Answer("Identifier", name + ":" + application)
                .Answer("Name", name)
                .Answer("Description", description)
                .Answer("ApplicationName", application);
            return new ParameterSet(parameter.Object, null);
        }

        [Fact]
        public void WildcardSearchRanksNameHitsByLengthBeforeDescriptionHits()
        {
            using (var platform = new PlatformContainer())
            {
                var parameters = new[]
                {
                    Set("nEngine", "engine speed", "Chassis"),
                    Set("vCarRear", "rear speed", "Chassis"),
                    Set("vCar", "car speed", "Chassis"),
                    Set("pBrake", "reverse brake pressure", "Brakes"),
                };

                // V*R matches vCar and vCarRear by name and pBrake only through its description,
                // reverse brake pressure; nEngine matches neither. Name hits come first, the
                // shorter before the longer, then description hits.
                var results = platform.Resolve<IParameterFilterService>().Search("V*R", parameters);

                Assert.Equal(new[] { "vCar", "vCarRear", "pBrake" }, results.Select(x => x.SearchName));
                // Of the name hits on car, only vCar comes back when 1 is passed as the third
                // argument.
                Assert.Equal(new[] { "vCar" }, platform.Resolve<IParameterFilterService>().Search("car", parameters, 1).Select(x => x.SearchName));
            }
        }

        [Fact]
        public void SavedAliasesAreLoadedAndReplaceTheirSourceParameters()
        {
            using (var platform = new PlatformContainer())
            {
                // The aliases file is saved into this folder, which must exist first.
                Directory.CreateDirectory(platform.Environment.MyDocumentsAtlasRootFolder);
                var configuration = new AliasingConfiguration();
                // In Replace mode the alias takes the place of its source, as the assertions below
                // expect.
                configuration.Aliases.Add(new Alias { Mode = AliasingMethod.Replace, NewName = "Speed", OriginalNames = new List<string> { "vCar:Chassis" } });
                platform.Resolve<IAliasingConfigurationPersistentService>().Save(configuration);
                Assert.True(File.Exists(Path.Combine(platform.Environment.MyDocumentsAtlasRootFolder, "ParameterAliases.xml")));

                // A second container over the same root, so the alias can reach the controller
                // only through the saved file.
                using (var reloaded = new PlatformContainer(platform.Root))
                {
                    var adapter = Fake<IParameterAdapter>.Create()
                        .Answer("Identifier", "vCar:Chassis")
                        .Answer("Name", "vCar")
                        .Answer("ApplicationName", "Chassis")
                        .Answer("DataType", "Double");
                    // nGear has no alias and passes through unchanged.
                    var other = Fake<IParameterAdapter>.Create().Answer("Identifier", "nGear:Chassis").Answer("Name", "nGear").Answer("DataType", "Double");
                    var session = new IParameter[] { new Parameter(adapter.Object), new Parameter(other.Object) };

                    var aliased = reloaded.Resolve<IAliasingController>().GetAliasedParameters(session);

                    // vCar:Chassis is gone and Speed:Chassis has taken its place, keeping the
                    // source's application.
                    Assert.Equal(new[] { "nGear:Chassis", "Speed:Chassis" }, aliased.Select(x => x.Identifier).OrderBy(x => x));
                    Assert.Equal("Speed", aliased.Single(x => x.Identifier == "Speed:Chassis").Name);
                }
            }
        }

        [Fact]
        public void TwoReplacedSourcesFromOneApplicationGiveOneAlias()
        {
            var configuration = new AliasingConfiguration();
            configuration.Aliases.Add(new Alias { Mode = AliasingMethod.Replace, NewName = "Speed", OriginalNames = new List<string> { "vCar:Chassis", "vCarRear:Chassis" } });
            // Persistence is faked, so the controller receives the configuration without any file.
            var persistence = Fake<IAliasingConfigurationPersistentService>.Create().Answer("Load", configuration);
            IParameter Chassis(string name) => new Parameter(Fake<IParameterAdapter>.Create()
                .Answer("Identifier", name + ":Chassis").Answer("Name", name).Answer("ApplicationName", "Chassis").Answer("DataType", "Double").Object);

            // Both sources belong to Chassis, so they collapse into a single Speed:Chassis rather
            // than one alias per source.
            var aliased = new AliasingController(persistence.Object).GetAliasedParameters(new[] { Chassis("vCar"), Chassis("vCarRear") });

            Assert.Equal(new[] { "Speed:Chassis" }, aliased.Select(x => x.Identifier));
        }
    }
}
