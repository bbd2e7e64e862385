/*
 * Adds user-defined parameters and their data to a live SQL Race session through transient
 * configurations. AddParameter builds parameter groups, an application group, a one-to-one
 * conversion, a Float64 channel and the parameter, then commits them. The other methods later find
 * that parameter by identifier and act on its first channel. AddData writes each value as its own
 * eight-byte row, either at evenly spaced times or at given timestamps, and RemoveData resets the
 * channel's rows. Lookup and validation failures are logged and returned as false.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain;
using MESL.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// This allows the Data namespace to change the underlying implementation of how data gets added to channels
    /// Originally this was built against an OCS version of a session
    /// We can only use the Api.Model and so we need a way of adding data back to the old OCS Session
    /// </summary>
    internal sealed class TransientChannelsAdapter : ITransientChannelsAdapter
    {
        #region Fields

        /// <summary>
        /// This is the default identifier for both the application group and the parameter group.
        /// It is used when the identifier carries no application part or no groups are given.
        /// </summary>
        private const string TransientParametersApplicationGroup = "TransientParameters";

        private const string TransientParametersApplicationGroupDescription = "Transient Parameters";

        private readonly ILogger logger;

        private readonly Session session;

        /// <summary>
        /// Incremented atomically before each new channel is made, so the first channel gets this
        /// value plus one. Ids are unique only within this adapter instance, and the value is cast
        /// to uint when used.
        /// </summary>
        private long minimumChannelIdForTransientChannels = 1073807358;

        #endregion

        #region Constructors

        public TransientChannelsAdapter(ILogger logger, Session session)
        {
            this.logger = logger;
            this.session = session;
        }

        #endregion

        #region Public methods

        public bool AddData(string parameterIdentifier, long startTime, long interval, double[] values)
        {
            if (!this.FindTransientChannel(parameterIdentifier, out uint channelId))
            {
                this.logger.Error("Channel not found for parameter {0}", parameterIdentifier);
                return false;
            }

            var channelIds = new List<uint> { channelId };
            // Row times advance by interval for each value: start 1000, interval 10 and three
            // values give rows at 1000, 1010 and 1020. An empty array writes nothing and still
            // returns true.
            var itemTime = startTime;

            foreach (var v in values)
            {
                // Each double becomes its eight-byte representation, matching the Float64 type of
                // the channels AddParameter creates.
                var vv = BitConverter.GetBytes(v);
                this.session.AddRowData(itemTime, channelIds, vv);
                itemTime += interval;
            }

            return true;
        }

        public bool AddData(string parameterIdentifier, long[] timestamps, double[] values)
        {
            // Checked before the channel lookup, so mismatched arrays never write partial data.
            if (timestamps.Length != values.Length)
            {
                this.logger.Error("Timestamps length: {0} != values length: {1}", timestamps.Length, values.Length);
                return false;
            }

            if (!this.FindTransientChannel(parameterIdentifier, out uint channelId))
            {
                this.logger.Error("Channel not found for parameter: {0}", parameterIdentifier);
                return false;
            }

            var channelIds = new List<uint> { channelId };

            var length = values.Length;
            for (var i = 0; i < length; i++)
            {
                var vv = BitConverter.GetBytes(values[i]);
                this.session.AddRowData(timestamps[i], channelIds, vv);
            }

            return true;
        }

        public bool AddParameter(string identifier, string name, string description, string[] groups, double minimum, double maximum)
        {
            // Any parameter already in the session with this identifier blocks the add, not only
            // transient ones.
            if (this.FindTransientChannel(identifier, out _))
            {
                this.logger.Error("Duplicate channel found for parameter: {0}", identifier);
                return false;
            }

            var parameterIdentifier = identifier;
            var parameterName = name;
            var applicationGroupIdentifier = TransientParametersApplicationGroup;
            var applicationGroupDescription = TransientParametersApplicationGroupDescription;

            // An identifier of the form "name:app" supplies a fallback parameter name and the
            // application group. For example, "Speed:Engine" with a blank name gives name "Speed"
            // and application group "Engine". More than one colon is rejected, and no colon keeps
            // the defaults.
            var parameterDetails = identifier.Split(':');
            if (parameterDetails.Length == 2)
            {
                if (string.IsNullOrWhiteSpace(parameterName))
                {
                    parameterName = parameterDetails[0].Trim();

                    if (string.IsNullOrWhiteSpace(parameterName))
                    {
                        this.logger.Error("Parameter name cannot be empty");
                        return false;
                    }
                }

                // A blank application part keeps the default application group and its default
                // description.
                if (!string.IsNullOrWhiteSpace(parameterDetails[1]))
                {
                    applicationGroupIdentifier = parameterDetails[1].Trim();

                    if (string.IsNullOrWhiteSpace(applicationGroupIdentifier))
                    {
                        this.logger.Error("Application name cannot be empty");
                        return false;
                    }

                    // When an application is named, its description comes from the first non-blank
                    // group, trimmed, instead of the default text.
                    var firstValid = groups.FirstOrDefault(g => !string.IsNullOrWhiteSpace(g));
                    if (firstValid != null)
                    {
                        applicationGroupDescription = firstValid.Trim();
                    }
                }
            }
            else if (parameterDetails.Length > 2)
            {
                this.logger.Error("Identifier: {0} invalid", identifier);
                return false;
            }

            // We need to add a new Parameter to the configuration
            var transientConfiguration = this.session.CreateTransientConfiguration();

            // Parameter groups
            var parameterGroups = groups.Where(g => !string.IsNullOrWhiteSpace(g))
                .Select(g => g.Trim())
                .Select(g => new ParameterGroup(g, g))
                .ToList();

            // Each non-blank group name, trimmed, becomes both the identifier and the description
            // of a parameter group. If there are none, the default group is added, so the
            // parameter always belongs to at least one group.
            if (!parameterGroups.Any())
            {
                parameterGroups.Add(
                    new ParameterGroup(
                        TransientParametersApplicationGroup,
                        TransientParametersApplicationGroupDescription));
            }

            transientConfiguration.AddParameterGroups(parameterGroups);

            // Convert these to a list of strings
            var preferredParameterGroups = parameterGroups.Select(pg => pg.Identifier).ToList();

            // Application group
            var applicationGroup = new ApplicationGroup(
                applicationGroupIdentifier,
                applicationGroupDescription,
                startPosition: 0,
                parameterGroups: preferredParameterGroups);

            // The application group lists every parameter group identifier, the same list the
            // parameter later gets as its preferred groups.
            transientConfiguration.AddGroup(applicationGroup);

            // Conversion
            var conversionIdentifier = name + "TransientConversion";
            // The conversion and channel names are built from the name argument as passed, not
            // from the fallback name taken from the identifier.
            var rationalConversion = RationalConversion.CreateSimple1To1Conversion(conversionIdentifier, string.Empty, "%5.2f");

            transientConfiguration.AddConversion(rationalConversion);

            // Channel
            var channelId = (uint)Interlocked.Increment(ref this.minimumChannelIdForTransientChannels);
            var channelName = name + "TransientChannel";
            // A Float64 channel is created with the id just reserved. The parameter below sets
            // this channel as its main channel, which is the link FindTransientChannel follows
            // later.
            var channel = new Channel(channelId, channelName, 0, DataType.Float64, ChannelDataSourceType.Intermediate);

            transientConfiguration.AddChannel(channel);

            // Parameter
            var paramDescription = !string.IsNullOrWhiteSpace(description) ? description : parameterName;

            // A blank description falls back to the parameter name, and the warning limits equal
            // the minimum and maximum.
            var parameter = new Parameter(
                parameterIdentifier,
                parameterName,
                paramDescription,
                maximumValue: maximum,
                minimumValue: minimum,
                warningMax: maximum,
                warningMin: minimum,
                groupStartBit: 0,
                groupSizeBits: uint.MaxValue,
                groupSlotBit: 0,
                conversionIdentifier: conversionIdentifier,
                preferredParameterGroups: preferredParameterGroups,
                mainChannelId: channel.Id,
                applicationGroupIdentifier: applicationGroupIdentifier);

            transientConfiguration.AddParameter(parameter);

            // Commit the transient configuration
            transientConfiguration.Commit();

            return true;
        }

        public bool RemoveData(string parameterIdentifier)
        {
            if (!this.FindTransientChannel(parameterIdentifier, out uint channelId))
            {
                this.logger.Error("Channel not found for parameter: {0}", parameterIdentifier);
                return false;
            }

            this.session.ResetRowData(channelId);

            return true;
        }

        public bool RemoveParameter(string parameterIdentifier)
        {
            if (!this.FindTransientChannel(parameterIdentifier, out _))
            {
                this.logger.Error("Channel not found for parameter: {0}", parameterIdentifier);
                return false;
            }

            return true;
        }

        #endregion

        #region Non-public methods

        private bool FindTransientChannel(string parameterIdentifier, out uint channelId)
        {
            channelId = 0;

            // The identifier match is exact and case-sensitive over every parameter in the
            // session. The match is cast to Parameter, and its first channel id is returned.
            var parameter = this.session.Parameters.FirstOrDefault(p => p.Identifier == parameterIdentifier);
            if (parameter == null)
            {
                return false;
            }

            channelId = ((Parameter)parameter).ChannelIds[0];

            return true;
        }

        #endregion
    }
}
