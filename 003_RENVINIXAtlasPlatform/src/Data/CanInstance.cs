/*
 * Holds a read-only copy of the five fields of a SqlRace CAN instance, taken once in the
 * constructor; Message refers to the same byte array, so changes made to that array show through.
 */
using System;
using RENVINIX.Atlas.Api.Data;
using MESL.SqlRace.Domain.Repositories;
using MESL.SqlRace.Domain.Repositories.CAN;

namespace RENVINIX.Atlas.Platform.Data
{
	internal sealed class CanInstance : ICanInstance
	{
		public CanInstance(MESL.SqlRace.Domain.Repositories.CAN.CanInstance canInstance)
		{
			CanId = canInstance.CanId;
			IsReceived = canInstance.IsReceived;
			Message = canInstance.Message;
			Timestamp = canInstance.Timestamp;
			UniqueCanDataKey = canInstance.UniqueCanDataKey;
		}

		public uint CanId { get; }

		public byte IsReceived { get; }

		public byte[] Message { get; }

		public long Timestamp { get; }

		public Guid UniqueCanDataKey { get; }
	}
}
