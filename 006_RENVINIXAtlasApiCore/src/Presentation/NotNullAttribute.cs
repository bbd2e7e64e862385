using System;

namespace RENVINIX.Atlas.Api.Core.Presentation
{
    /// <summary>
    /// Indicates that the value of the marked element could never be <c>null</c>
    /// <example><code>
    /// [NotNull]
    /// public object Foo()
    /// {
    ///     return null; // Warning: Possible 'null' assignment
    /// }
    /// </code></example>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate | AttributeTargets.GenericParameter)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
