// Stands in for the ActiproSoftware.Properties.Shared namespace (WPF control suite, shared part): plain stand-in.
namespace ActiproSoftware.Properties.Shared
{
    /// <summary>
    /// Texts of the shared part.
    /// </summary>
    internal static class SR
    {
        internal const string AncestorTypeRequired = "An ancestor type must be given.";
    }
}
