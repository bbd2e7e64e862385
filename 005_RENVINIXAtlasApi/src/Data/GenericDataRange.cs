/*
 * Holds a mutable double span. Unlike DataRange, it keeps the ends as given, so Length is negative
 * when End is below Start.
 */
namespace RENVINIX.Atlas.Api.Data
{
    public class GenericDataRange : IGenericDataRange
    {
        public GenericDataRange(double start, double end)
        {
            this.Start = start;
            this.End = end;
        }

        public double End { get; set; }

        public double Length => this.End - this.Start;

        public double Start { get; set; }
    }
}
