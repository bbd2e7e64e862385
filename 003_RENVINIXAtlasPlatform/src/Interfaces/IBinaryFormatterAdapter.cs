namespace RENVINIX.Atlas.Platform.Interfaces
{
    using System.IO;
    using Api.Model;

    /// <summary>
    ///     Serializes text to and from a file where the text is in custom binary format.
    /// </summary>
    internal interface IBinaryFormatterAdapter
    {
        /// <summary>
        ///     Serializes a workbook element.
        /// </summary>
        /// <typeparam name="T">The type of the entity.</typeparam>
        /// <param name="fileStream">The file stream to write to.</param>
        /// <param name="element">The element .</param>
        void SerialiseWorkbookElement<T>(Stream fileStream, T element) where T : EntityBase;

        /// <summary>
        ///     Deserializes a workbook element.
        /// </summary>
        /// <typeparam name="T">The type of the entity.</typeparam>
        /// <param name="fileStream">The file stream to read from.</param>
        /// <returns>The deserialized workbook element.</returns>
        T DeserialiseWorkbookElement<T>(Stream fileStream);
    }
}
