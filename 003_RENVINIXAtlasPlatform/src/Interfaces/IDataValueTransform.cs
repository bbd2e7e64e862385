/*
 * Applies a transform to an object value and states which input type it takes.
 */
namespace RENVINIX.Atlas.Platform.Interfaces;

public interface IDataValueTransform
{
    object ApplyTo(object value);
    TransformInputType TransformInputType { get; }
}
