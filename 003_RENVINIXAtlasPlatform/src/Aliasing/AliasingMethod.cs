/*
 * Lists the two aliasing methods as enum values: Replace and Pick.
 */
namespace RENVINIX.Atlas.Platform.Aliasing;

public enum AliasingMethod
{
    Replace,
    Pick
}
