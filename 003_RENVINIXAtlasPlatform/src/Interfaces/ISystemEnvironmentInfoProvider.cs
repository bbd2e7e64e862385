using System.Collections.Generic;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Facts about the machine and user the program runs on. The hardware properties are filled
    /// by LoadHardwareInformationAsync.
    /// </summary>
    public interface ISystemEnvironmentInfoProvider
    {
        string[] CommandLineArgs { get; }

        string CurrentUsername { get; }

        string DotNetFrameworkVersion { get; }

        string MachineName { get; }

        string OSVersion { get; }

        long PhysicalMemory { get; }

        string Processor { get; }

        string ProcessorCount { get; }

        string TimeZone { get; }

        string TotalPhysicalMemory { get; }

        IReadOnlyList<string> GetAllIpAddresses();

        Task LoadHardwareInformationAsync();
    }
}
