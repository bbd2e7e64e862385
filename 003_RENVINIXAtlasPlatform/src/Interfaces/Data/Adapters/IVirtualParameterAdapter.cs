namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter to IParameterAdapter
    /// <seealso cref="RENVINIX.Atlas.Platform.Interfaces.Data.Adapters.IParameterAdapter"/>.
    /// </summary>
    interface IVirtualParameterAdapter : IParameterAdapter
    {
        /// <summary>
        /// Text that defines this virtual parameter.
        /// </summary>
        string Definition { get; }
    }
}
