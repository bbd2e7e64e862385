/*
 * Counter bound to one definition that is changed by one, by an amount or by setting a value, and
 * read back as a double even though every write takes an int.
 */
namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IMetricCounter
    {
        IMetricCounterDefinition Definition { get; }

        void Decrement();

        void DecrementBy(int count);

        double GetCurrentValue();

        void Increment();

        void IncrementBy(int count);

        void IncrementBySuppressWrite(int count);

        void SetValue(int count);
    }
}
