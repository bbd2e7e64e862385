/*
 * Returns a per-user identifier stored under a fixed key in the current user's registry hive,
 * which the constructor sets on the given adapter.
 */
using System;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights
{
	public class UniqueUserIdProvider : IUniqueUserIdProvider
	{
		private const string KeyPath = @"SOFTWARE\Northwind Systems\ATLAS\10";

		private const string ValueName = "UniqueUserId";

		private readonly IRegistryAdapter registryAdapter;

		public UniqueUserIdProvider(IRegistryAdapter registryAdapter)
		{
			this.registryAdapter = registryAdapter;
			this.registryAdapter.BaseRegistryKey = RegistryKeyType.CurrentUser;
			this.registryAdapter.SubKey = KeyPath;
		}

		public string Get()
		{
			if (!registryAdapter.ReadValue(ValueName, out string value))
			{
				// A missing value gets a new GUID, written back so later calls return the same id.
				value = Guid.NewGuid().ToString();

				registryAdapter.WriteValue(ValueName, value);
			}

			return value;
		}
	}
}
