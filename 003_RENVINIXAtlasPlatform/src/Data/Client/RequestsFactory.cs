/*
 * Builds the request objects that the data client sends for parameter data, sample windows and
 * statistics, with one factory method per request shape. The composite variants take a container
 * key and a parameter set controller, then copy the set's axis mapping, its Primary parameter and
 * that parameter's session key onto the request. The plain variants take a single parameter
 * controller instead. No method issues a request or keeps state, so one factory instance can be
 * shared; every data and sample request is created with the live flag false.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Factories;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Platform.Data.Client
{
    internal class RequestsFactory : IRequestsFactory
    {
        public IRequest CreateCompositeDataRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, SampleMode sampleMode)
        {
            // The request id is passed both as the id and as the last constructor argument, with a
            // null callback. DesiredInterval is taken from the range's SampleInterval, so the
            // range sets the resolution. Primary is read twice here, so a set controller whose
            // Primary is null makes this throw NullReferenceException.
            return new CompositeDataRequest(requestId, compositeSessionContainerKey, isLive: false, (Action<Exception, object>)null, requestId)
            {
                Flags = DataRequestFlags.None,
                DesiredInterval = dataRange.SampleInterval,
                ParameterSet = parameterSetController,
                AxisMappingInstance = parameterSetController.AxisMappingInstance,
                CompositeSessionKey = parameterSetController.Primary.CompositeSessionKey,
                ParameterInstance = parameterSetController.Primary,
                DataRange = dataRange,
                SampleMode = sampleMode
            };
        }

        public IBaseRequest CreateCompositeSampleRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, SampleDirection sampleDirection)
        {
            // Setting SampleCount to null marks this as the count-less composite sample request.
            // Unlike CreateCompositeDataRequest, no DesiredInterval or SampleMode is set, so the
            // request is shaped only by the range, the direction and the optional count.
            return new CompositeSampleDataRequest(requestId, compositeSessionContainerKey, false, null, requestId)
            {
                Flags = DataRequestFlags.None,
                ParameterSet = parameterSetController,
                AxisMappingInstance = parameterSetController.AxisMappingInstance,
                CompositeSessionKey = parameterSetController.Primary.CompositeSessionKey,
                ParameterInstance = parameterSetController.Primary,
                DataRange = dataRange,
                SampleCount = null,
                SampleDirection = sampleDirection
            };
        }

        public IBaseRequest CreateCompositeSampleRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, int sampleCount, SampleDirection sampleDirection)
        {
            // Identical to the count-less overload except that sampleCount is passed through
            // without any range check, so zero or negative counts reach the request exactly as
            // given.
            return new CompositeSampleDataRequest(requestId, compositeSessionContainerKey, false, null, requestId)
            {
                Flags = DataRequestFlags.None,
                ParameterSet = parameterSetController,
                AxisMappingInstance = parameterSetController.AxisMappingInstance,
                CompositeSessionKey = parameterSetController.Primary.CompositeSessionKey,
                ParameterInstance = parameterSetController.Primary,
                DataRange = dataRange,
                SampleCount = sampleCount,
                SampleDirection = sampleDirection
            };
        }

        public IRequest CreateDataRequest(Guid requestId, IParameterController parameterController, IDataRange dataRange, SampleMode sampleMode)
        {
            // The session key comes from the controller itself rather than from a set's Primary,
            // and that same controller supplies the axis mapping and serves as ParameterInstance.
            return new DataRequest(requestId, parameterController.CompositeSessionKey, isLive: false)
            {
                AxisMappingInstance = parameterController.AxisMappingInstance,
                DataRange = dataRange,
                Flags = DataRequestFlags.None,
                DesiredInterval = dataRange.SampleInterval,
                SampleMode = sampleMode,
                ParameterInstance = parameterController
            };
        }

        /// <summary>
        /// Takes the concrete DataRange, so C# overload resolution picks this method over the
        /// otherwise identical IDataRange overload whenever the argument's static type is
        /// DataRange. None of the plain sample builders assign Flags, so it keeps
        /// SampleDataRequest's own initial value.
        /// </summary>
        public IBaseRequest CreateSampleRequest(Guid requestId, CompositeSessionKey compositeSessionKey, IParameterController parameterController, DataRange dataRange, int sampleCount, SampleDirection sampleDirection)
        {
            return new SampleDataRequest(requestId, compositeSessionKey, false)
            {
                AxisMappingInstance = parameterController.AxisMappingInstance,
                DataRange = dataRange,
                ParameterInstance = parameterController,
                SampleDirection = sampleDirection,
                SampleCount = sampleCount
            };
        }

        public IBaseRequest CreateSampleRequest(Guid requestId, CompositeSessionKey compositeSessionKey, IParameterController parameterController, IDataRange dataRange, SampleDirection sampleDirection)
        {
            // No SampleCount is assigned, so it stays at whatever SampleDataRequest initialises it
            // to.
            return new SampleDataRequest(requestId, compositeSessionKey, false)
            {
                AxisMappingInstance = parameterController.AxisMappingInstance,
                DataRange = dataRange,
                ParameterInstance = parameterController,
                SampleDirection = sampleDirection
            };
        }

        public IBaseRequest CreateSampleRequest(Guid requestId, CompositeSessionKey compositeSessionKey, IParameterController parameterController, IDataRange dataRange, int sampleCount, SampleDirection sampleDirection)
        {
            return new SampleDataRequest(requestId, compositeSessionKey, false)
            {
                AxisMappingInstance = parameterController.AxisMappingInstance,
                DataRange = dataRange,
                ParameterInstance = parameterController,
                SampleCount = sampleCount,
                SampleDirection = sampleDirection
            };
        }

        public IDataStatisticsRequest CreateDataStatisticsRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, ILap lap, StatisticLevel statisticLevel, StatisticOption statisticOption)
        {
            // Every argument goes straight to DataStatisticsRequest, with a null in the slot
            // before the type and the request type fixed to StatisticRequestType.Data.
            return new DataStatisticsRequest(requestId, compositeSessionContainerKey, parameterSetController, dataRange, lap, statisticLevel, statisticOption, null, StatisticRequestType.Data);
        }
    }
}
