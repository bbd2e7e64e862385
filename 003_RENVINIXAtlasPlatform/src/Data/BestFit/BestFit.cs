/*
 * Collects (x, y) samples in a list and passes the whole list to a BestFitProcessor, wrapping each
 * PolyfitResult it returns in a BestFitResult. Samples build up across calls until ClearSamples,
 * so each Compute works on every sample added since the last clear; the order overload passes an
 * explicit order to the processor.
 */
using RENVINIX.Atlas.Api.Data.BestFit;
using MESL.SqlRace.Domain.Functions.Processors.BestFit;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.BestFit
{
    internal sealed class BestFit : IBestFit
    {
        readonly BestFitProcessor processor = new BestFitProcessor();
        /// <summary>
        /// Grows with each AddSample and is emptied only by ClearSamples.
        /// </summary>
        readonly List<Point> samples = new List<Point>();

        public double GoodnessAcceptabilityDefault
        {
            get { return 0.7; }
        }

        public int GoodnessMaxOrderDefault
        {
            get { return 5; }
        }

        public int SampleCount
        {
            get { return samples.Count; }
        }

        public void AddSample(double x, double y)
        {
            samples.Add(new Point(x, y));
        }

        public void ClearSamples()
        {
            samples.Clear();
        }

        public IBestFitResult Compute()
        {
            PolyfitResult result = processor.ComputeBestFit(samples);

            return new BestFitResult(result);
        }

        public IBestFitResult Compute(int order)
        {
            PolyfitResult result = processor.ComputeBestFit(samples, order);

            return new BestFitResult(result);
        }
    }
}
