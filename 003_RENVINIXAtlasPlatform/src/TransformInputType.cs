/*
 * Lists the value kinds a transform accepts: integer, float and string.
 */
namespace RENVINIX.Atlas.Platform;

public enum TransformInputType
{
    Integer,
    Float,
    String
}
