/*
 * Extension shortcuts that read and write the session, user, component, cloud and device fields of
 * a telemetry adapter's context.
 */
using Microsoft.ApplicationInsights.DataContracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights
{
	public static class TelemetryClientAdapterExtensions
	{
		public static string GetSessionId(this ITelemetryClientAdapter telemetryClient) => telemetryClient.Context.Session.Id;

		public static string GetUserId(this ITelemetryClientAdapter telemetryClient) => telemetryClient.Context.User.Id;

		public static void SetApplicationVersion(this ITelemetryClientAdapter telemetryClient, string version) => telemetryClient.Context.Component.Version = version;

		/// <summary>
		/// The licence string is stored as the cloud role instance.
		/// </summary>
		public static void SetCloudRoleInstance(this ITelemetryClientAdapter telemetryClient, string licence) => telemetryClient.Context.Cloud.RoleInstance = licence;

		public static void SetDeviceOperatingSystem(this ITelemetryClientAdapter telemetryClient, string osVersion) => telemetryClient.Context.Device.OperatingSystem = osVersion;

		/// <summary>
		/// A fresh GUID is made on every call, so calling this again replaces the session id that
		/// GetSessionId reads back.
		/// </summary>
		public static void SetSessionId(this ITelemetryClientAdapter telemetryClient) => telemetryClient.Context.Session.Id = System.Guid.NewGuid().ToString();

		public static void SetUserId(this ITelemetryClientAdapter telemetryClient, string uniqueUserId) => telemetryClient.Context.User.Id = uniqueUserId;
	}
}
