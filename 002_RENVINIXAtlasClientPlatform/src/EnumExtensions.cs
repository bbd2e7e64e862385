/*
 * Converts enums between the client API and the underlying Atlas API in both directions through
 * ToApi and ToClientApi extension methods. Panning state, sample mode, sample direction and
 * session state go through two-way lookup tables filled once in the static constructor, so only
 * the listed members convert and any other value throws ArgumentException. Parameter state flags,
 * statistic level, statistic option and trigger source are instead cast through object, which
 * keeps the underlying number. Adding a member to any of these enums therefore needs either a new
 * mapping line or matching numbers on both sides.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform
{
    internal static class EnumExtensions
    {
        /// <summary>
        /// Holds two dictionaries kept as mirror images: each Add writes one entry in each
        /// direction, so a registered value converts back to the value it came from.
        /// </summary>
        private class EnumMapper<TClientApiEnum, TApiEnum>
        {
            /// <summary>
            /// Dictionary.Add throws ArgumentException on a repeated key, so registering the same
            /// client or API member twice fails. Because these calls run in the static constructor,
            /// that failure would surface as a TypeInitializationException on first use of
            /// EnumExtensions.
            /// </summary>
            public void Add(TClientApiEnum clientApiEnum, TApiEnum apiEnum)
            {
                // We call add only once per enum and the dictionaries will not be used concurrently so no need for lock
                this.toClientApi.Add(apiEnum, clientApiEnum);            
                this.toApi.Add(clientApiEnum, apiEnum);
            }

            /// <summary>
            /// Looks the API value up in the reverse table. For example,
            /// Api.SampleDirection.Previous returns Data.SampleDirection.Previous, while a value
            /// never passed to Add, such as an arbitrary number cast to the enum, throws.
            /// </summary>
            public TClientApiEnum Convert(TApiEnum apiEnum)
            {                
                if (!this.toClientApi.TryGetValue(apiEnum, out var clientApiEnum))
                {
                    throw new ArgumentException("Unknown API enum", nameof(apiEnum));
                }

                return clientApiEnum;
            }

            /// <summary>
            /// Forward lookup used by each mapper-backed ToApi method; an unmapped client value
            /// throws ArgumentException naming the clientApiEnum parameter.
            /// </summary>
            public TApiEnum Convert(TClientApiEnum clientApiEnum)
            {
                if (!this.toApi.TryGetValue(clientApiEnum, out var apiEnum))
                {
                    throw new ArgumentException("Unknown Client API enum", nameof(clientApiEnum));
                }

                return apiEnum;
            }
            
            private readonly Dictionary<TClientApiEnum, TApiEnum> toApi = new Dictionary<TClientApiEnum, TApiEnum>();
            private readonly Dictionary<TApiEnum, TClientApiEnum> toClientApi = new Dictionary<TApiEnum, TClientApiEnum>();
        }

        /// <summary>
        /// One mapper per enum pair. Static field initialisers run before the static constructor
        /// body, so the Add calls below always find these mappers already constructed.
        /// </summary>
        private static readonly EnumMapper<Data.PanningState, Api.Data.Panning.PanningState> PanningStateMapper = new EnumMapper<Data.PanningState, Api.Data.Panning.PanningState>();
        private static readonly EnumMapper<Data.SampleMode, Api.SampleMode> SampleModeMapper = new EnumMapper<Data.SampleMode, Api.SampleMode>();
        private static readonly EnumMapper<Data.SampleDirection, Api.SampleDirection> SampleDirectionMapper = new EnumMapper<Data.SampleDirection, Api.SampleDirection>();
        private static readonly EnumMapper<Sessions.SessionState, Api.Data.Sessions.SessionState> SessionStateMapper = new EnumMapper<Sessions.SessionState, Api.Data.Sessions.SessionState>();

        /// <summary>
        /// Fills every mapper once, before any extension method here can run. Each mapper is
        /// independent, so the order of the Add calls does not matter.
        /// </summary>
        static EnumExtensions()
        {
            EnumExtensions.PanningStateMapper.Add(Data.PanningState.Disabled, Api.Data.Panning.PanningState.Disabled);
            EnumExtensions.PanningStateMapper.Add(Data.PanningState.Paused, Api.Data.Panning.PanningState.Paused);
            EnumExtensions.PanningStateMapper.Add(Data.PanningState.Seeking, Api.Data.Panning.PanningState.Seeking);
            EnumExtensions.PanningStateMapper.Add(Data.PanningState.Panning, Api.Data.Panning.PanningState.Panning);
            EnumExtensions.PanningStateMapper.Add(Data.PanningState.AutoPan, Api.Data.Panning.PanningState.AutoPan);

            EnumExtensions.SampleModeMapper.Add(Data.SampleMode.FirstValue, Api.SampleMode.FirstValue);
            EnumExtensions.SampleModeMapper.Add(Data.SampleMode.Minimum, Api.SampleMode.Minimum);
            EnumExtensions.SampleModeMapper.Add(Data.SampleMode.Maximum, Api.SampleMode.Maximum);
            EnumExtensions.SampleModeMapper.Add(Data.SampleMode.Mean, Api.SampleMode.Mean);
            EnumExtensions.SampleModeMapper.Add(Data.SampleMode.MinimumToMaximum, Api.SampleMode.MinimumToMaximum);
            EnumExtensions.SampleModeMapper.Add(Data.SampleMode.MaximumToMinimum, Api.SampleMode.MaximumToMinimum);

            EnumExtensions.SampleDirectionMapper.Add(Data.SampleDirection.Next, Api.SampleDirection.Next);
            EnumExtensions.SampleDirectionMapper.Add(Data.SampleDirection.Previous, Api.SampleDirection.Previous);

            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.Live, Api.Data.Sessions.SessionState.Live);
            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.LiveNotInServer, Api.Data.Sessions.SessionState.LiveNotInServer);
            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.Historical, Api.Data.Sessions.SessionState.Historical);
            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.Created, Api.Data.Sessions.SessionState.Created);
            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.Exporting, Api.Data.Sessions.SessionState.Exporting);
            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.Indexed, Api.Data.Sessions.SessionState.Indexed);
            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.Indexing, Api.Data.Sessions.SessionState.Indexing);
            EnumExtensions.SessionStateMapper.Add(Sessions.SessionState.Failed, Api.Data.Sessions.SessionState.Failed);
        }

        public static Api.Data.Panning.PanningState ToApi(this Data.PanningState panningState) => EnumExtensions.PanningStateMapper.Convert(panningState);
        /// <summary>
        /// Flag enums are cast rather than mapped, so combined values such as two flags OR-ed
        /// together pass through unchanged, and no unknown-value check happens.
        /// </summary>
        public static Api.Data.Parameters.ParameterStateFlags ToApi(this Parameters.ParameterStateFlags parameterStateFlags) => parameterStateFlags.ConvertFlags<Api.Data.Parameters.ParameterStateFlags>();
         public static Api.SampleDirection ToApi(this Data.SampleDirection sampleDirection) => EnumExtensions.SampleDirectionMapper.Convert(sampleDirection);
        public static Api.SampleMode ToApi(this Data.SampleMode sampleMode) => EnumExtensions.SampleModeMapper.Convert(sampleMode);
        public static Api.Data.Sessions.SessionState ToApi(this Sessions.SessionState sessionState) => EnumExtensions.SessionStateMapper.Convert(sessionState);
        public static Api.StatisticLevel ToApi(this Data.StatisticLevel statisticLevel) => statisticLevel.ConvertFlags<Api.StatisticLevel>();
        public static Api.Data.StatisticOption ToApi(this Data.StatisticOption statisticOption) => statisticOption.ConvertFlags<Api.Data.StatisticOption>();
        /// <summary>
        /// Trigger source uses the same cast as the flag enums, so a number outside the named
        /// members is carried over rather than rejected.
        /// </summary>
        public static Api.Data.TriggerSource ToApi(this Data.TriggerSource triggerSource) => triggerSource.ConvertValue<Api.Data.TriggerSource>();

        public static Data.PanningState ToClientApi(this Api.Data.Panning.PanningState panningState) => EnumExtensions.PanningStateMapper.Convert(panningState);
        public static Parameters.ParameterStateFlags ToClientApi(this Api.Data.Parameters.ParameterStateFlags parameterStateFlags) => parameterStateFlags.ConvertFlags<Parameters.ParameterStateFlags>();
        public static Data.SampleDirection ToClientApi(this Api.SampleDirection sampleDirection) => EnumExtensions.SampleDirectionMapper.Convert(sampleDirection);
        public static Data.SampleMode ToClientApi(this Api.SampleMode sampleMode) => EnumExtensions.SampleModeMapper.Convert(sampleMode);        
        public static Sessions.SessionState ToClientApi(this Api.Data.Sessions.SessionState sessionState) => EnumExtensions.SessionStateMapper.Convert(sessionState);
        public static Data.StatisticLevel ToClientApi(this Api.StatisticLevel statisticLevel) => statisticLevel.ConvertFlags<Data.StatisticLevel>();
        public static Data.StatisticOption ToClientApi(this Api.Data.StatisticOption statisticOption) => statisticOption.ConvertFlags<Data.StatisticOption>();
        public static Data.TriggerSource ToClientApi(this Api.Data.TriggerSource triggerSource) => triggerSource.ConvertValue<Data.TriggerSource>();

        /// <summary>
        /// Boxes the source enum and unboxes it as TFlags, which the runtime permits when both
        /// enums share the same underlying integer type; with differing underlying types the cast
        /// throws InvalidCastException.
        /// </summary>
        private static TFlags ConvertFlags<TFlags>(this Enum flags) where TFlags : Enum
        {
            return (TFlags)(object)flags;
        }

        private static TValue ConvertValue<TValue>(this Enum value) where TValue : Enum
        {
            return (TValue)(object)value;
        }
    }
}
