/*
 * Holds one fixed Guid per signal class in this namespace, eleven in all. Each class's SignalId
 * returns its own entry, and all eleven values differ, so SignalId alone tells the signal types
 * apart. Editing a value changes the id that every instance of that class reports.
 */
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public static class SignalIdentifiers
	{
		#region Fields

		public static readonly Guid SampleRequestSignalId = new Guid("{B8759AA4-FC09-4D93-9B9E-5AFEECB69984}");
		public static readonly Guid SampleResultSignalId = new Guid("{1C2FAB67-58DB-442B-B9E9-25EE318C2086}");
		public static readonly Guid DataRequestSignalId = new Guid("{E3FF6612-136C-4F61-A832-DC081C1EDB41}");
		public static readonly Guid DataResultSignalId = new Guid("{DC75692B-8E9E-460C-A976-CF13493AE0CF}");
		public static readonly Guid CompositeSampleRequestSignalId = new Guid("{B7E91FD1-ADBE-4EF9-97CA-814D42CF8C45}");
		public static readonly Guid CompositeSampleResultSignalId = new Guid("{83BFE5D6-547E-4B1D-A7A6-438422117F94}");
		public static readonly Guid CompositeDataRequestSignalId = new Guid("{1A529A09-141C-4B10-ADBD-AAA996CCB9BF}");
		public static readonly Guid CompositeDataResultSignalId = new Guid("{5E88EEE6-E8C2-42F5-83A9-94EAA60BFA90}");
		public static readonly Guid DataStatisticsRequestSignalId = new Guid("{3B8F8F92-7D99-4C7F-A9C6-F19437D3FC88}");
		public static readonly Guid DataStatisticsResultSignalId = new Guid("{BDCAE4A2-6928-47E1-AC99-2717C4484EEE}");
		/// <summary>
		/// The failure signal has a single id, shared by failures from every request kind.
		/// </summary>
		public static readonly Guid RequestFailedSignalId = new Guid("{0253471B-DA20-49CB-8934-2F53E3B53276}");

		#endregion Fields
	}
}
