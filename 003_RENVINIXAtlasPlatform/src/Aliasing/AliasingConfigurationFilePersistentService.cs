/*
 * Stores the aliasing configuration as XML text in one file, whose path is built once in the
 * constructor from the environment's Atlas root folder and a resource file name. Load reads the
 * whole file and deserializes it; Save serializes the configuration and rewrites the file.
 */
using System.IO;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Aliasing
{
    public class AliasingConfigurationFilePersistentService : IAliasingConfigurationPersistentService
    {
        private readonly string filePath;
        private readonly XmlSerializer<AliasingConfiguration> serializer;
        
        public AliasingConfigurationFilePersistentService(IAtlasEnvironmentInfoProvider environment)
        {
            filePath = Path.Combine(environment.MyDocumentsAtlasRootFolder, PlatformResources.ParameterAliasesConfigFileName);
            serializer = new XmlSerializer<AliasingConfiguration>();
        }

        public AliasingConfiguration Load()
        {
            // A missing file yields an empty configuration with no aliases, and the aliasing
            // controller then returns session parameters unchanged.
            if (!File.Exists(filePath))
            {
                return new AliasingConfiguration();
            }

            string serialized = null;
            using (var streamReader = new StreamReader(filePath))
            {
                serialized = streamReader.ReadToEnd();
            }

            return serializer.Deserialize(serialized);
        }
        public void Save(AliasingConfiguration configuration)
        {
            var serialized = serializer.Serialize(configuration);
            // A StreamWriter opened with only a path overwrites any existing file, so each save
            // replaces the whole stored configuration.
            using (var writer = new StreamWriter(filePath))
            {
                writer.WriteLine(serialized);
            }
        }
    }
}
