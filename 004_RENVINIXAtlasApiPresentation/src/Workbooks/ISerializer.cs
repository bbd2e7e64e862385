/*
 * Declares generic file-based serialization of a T to and from a path.
 */
namespace RENVINIX.Atlas.Api.Presentation.Workbooks
{
  public interface ISerializer<T>
  {
    T Deserialize(string filePath);
    void Serialize(string filePath, T instance);
  }
}
