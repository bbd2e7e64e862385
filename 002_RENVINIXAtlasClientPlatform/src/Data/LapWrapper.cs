/*
 * Adapts an API lap to the client ILap interface by forwarding each member to the wrapped Instance
 * held by TypeWrapperBase. Only the trigger source is converted, through
 * EnumExtensions.ToClientApi. IsFastest is the one member with a setter, and it writes through to
 * the underlying API lap. The static helpers work in both directions: FromWrapper unwraps a client
 * lap for API calls, while ToWrapper and ToCollection wrap API laps.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class LapWrapper : TypeWrapperBase<LapWrapper, ILap, Api.Data.ILap>, ILap
	{
		#region ILap Members

		public long? EndTime => this.Instance.EndTime;

		public string Identifier => this.Instance.Identifier;

		public bool IsFastest
		{
			get => this.Instance.IsFastest;
            set => this.Instance.IsFastest = value;
		}

		public bool IsInbound => this.Instance.IsInbound;

		public bool IsOutbound => this.Instance.IsOutbound;

		public bool IsSignificantLap => this.Instance.IsSignificantLap;

		public long? LapTime => this.Instance.LapTime;

		public string Name => this.Instance.Name;

		public short Number => this.Instance.Number;

		public SessionKey SessionKey => this.Instance.SessionKey;

		public long StartTime => this.Instance.StartTime;

		public TriggerSource TriggerSource => EnumExtensions.ToClientApi(this.Instance.TriggerSource);

		public string GetLapName(bool isFastestLap)
		{
			return Instance.GetLapName(isFastestLap);
		}
		#endregion

		public static Api.Data.ILap FromWrapper(ILap instance)
		{
            return TypeWrapperBase<LapWrapper, ILap, Api.Data.ILap>.FromWrapper(instance);
		}
		/// <summary>
		/// The wrapper passed by ref is replaced by the collection that
		/// TypeWrapperCollection.ToWrapper returns, and that collection's Wrappers list is what the
		/// caller receives.
		/// </summary>
		public static IReadOnlyList<ILap> ToCollection(IReadOnlyList<Api.Data.ILap> instances, ref TypeWrapperCollection<LapWrapper, ILap, Api.Data.ILap> wrapper)
		{
			wrapper = TypeWrapperCollection<LapWrapper, ILap, Api.Data.ILap>.ToWrapper(instances, wrapper);
			return wrapper.Wrappers;
		}

		public static ILap ToWrapper(Api.Data.ILap instance, ref LapWrapper wrapper)
		{
			// The ref wrapper lets the base class update the caller's wrapper variable along with
			// returning the client lap.
			return TypeWrapperBase<LapWrapper, ILap, Api.Data.ILap>.ToWrapper(instance, ref wrapper);
		}
	}
}
