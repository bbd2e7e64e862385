/*
 * Declares the facts the program can ask about its host machine, its user and its process, read
 * through properties and two methods.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Facts about the machine, user and process the program runs in.
    /// </summary>
    public interface ISystemEnvironmentInfoProvider
    {
        string[] CommandLineArgs { get; }

        string CurrentUsername { get; }

        string DotNetFrameworkVersion { get; }

        string MachineName { get; }

        string OSVersion { get; }

        /// <summary>
        /// Memory as a number, beside TotalPhysicalMemory, which gives it as a string.
        /// </summary>
        long PhysicalMemory { get; }

        string Processor { get; }

        string ProcessorCount { get; }

        string TimeZone { get; }

        string TotalPhysicalMemory { get; }

        IReadOnlyList<string> GetAllIpAddresses();

        /// <summary>
        /// Returns a task for the caller to await.
        /// </summary>
        Task LoadHardwareInformationAsync();
    }
}
