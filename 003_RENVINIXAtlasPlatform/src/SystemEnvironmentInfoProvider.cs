/*
 * Reports facts about the machine and process. Most properties are read live from Environment,
 * while processor and memory details come from WMI. The WMI-backed properties stay unset until
 * LoadHardwareInformationAsync has completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform
{
    [ExcludeFromCodeCoverage]
    internal sealed class SystemEnvironmentInfoProvider : ISystemEnvironmentInfoProvider
    {
        public string[] CommandLineArgs => Environment.GetCommandLineArgs();

        /// <summary>
        /// Uses the form domain name, backslash, user name.
        /// </summary>
        public string CurrentUsername => $"{Environment.UserDomainName}\\{Environment.UserName}";

        public string DotNetFrameworkVersion => Environment.Version.ToString();

        public string MachineName => Environment.MachineName;

        public string OSVersion => Environment.OSVersion.ToString();

        public long PhysicalMemory { get; private set; }

        public string Processor { get; private set; }

        public string ProcessorCount { get; private set; }

        /// <summary>
        /// Gives the offset in whole hours with a sign. The format "+0;-#" produces "UTC+1" for one
        /// hour ahead, "UTC-5" for five hours behind and "UTC+0" at zero, and rounds fractional
        /// offsets.
        /// </summary>
        public string TimeZone => $"UTC{TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours.ToString("+0;-#")}";

        public string TotalPhysicalMemory { get; private set; }


        public IReadOnlyList<string> GetAllIpAddresses()
        {
            // A set is used, so an address shared by several interfaces is reported once. Only
            // IPv4 unicast addresses on interfaces that are up are kept.
            var list = new HashSet<string>();

            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up))
            {
                foreach (var ipAddressInfo in networkInterface.GetIPProperties().UnicastAddresses.Where(address =>
                    address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
                {
                    list.Add(ipAddressInfo.Address.ToString());
                }
            }

            return list.ToList();
        }

        public async Task LoadHardwareInformationAsync()
        {
            await Task.Run(() =>
            {
                using (var searcher =
                    new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor"))
                {
                    foreach (var queryObj in searcher.Get())
                    {
                        // Each processor row overwrites the one before it, so when there are
                        // several processor entries the last one wins.
                        Processor = queryObj["Name"].ToString();
                        ProcessorCount = queryObj["NumberOfLogicalProcessors"].ToString();
                    }
                }

                //get the physical memory
                using (var searcher =
                    new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem"))
                {
                    var memory = "";
                    foreach (var queryObj in searcher.Get())
                    {
                        // Only the first computer-system row is read.
                        memory = queryObj["TotalPhysicalMemory"].ToString();
                        break;
                    }

                    PhysicalMemory = long.Parse(memory);
                }

                // Divides the byte count by 2^30. For example, 17179869184 bytes gives 16, shown
                // as "16 GB". The "#.##" format drops trailing zeros, so 15.5 shows as "15.5 GB".
                var gigabytes = decimal.Divide(PhysicalMemory, 1073741824);

                TotalPhysicalMemory = $"{gigabytes:#.##} GB";
            });
        }
    }
}
