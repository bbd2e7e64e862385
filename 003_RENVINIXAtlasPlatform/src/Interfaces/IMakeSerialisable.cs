/*
 * Prepares an entity for serialization and exposes the serialization type.
 */
namespace RENVINIX.Atlas.Platform.Interfaces;

public interface IMakeSerialisable
{
    void MakeSerialisable<T>(T entity);
    Type SerialisationType { get; }
}
