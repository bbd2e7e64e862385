using MESL.SqlRace.Common;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Stream of session data stored in memory. Can be read from (GetFragmentedMemoryStream) and written (SetFragmentedMemoryStream).
    /// Adapter over SqlRace FragmentedMemoryStream class.
    /// </summary>
    interface IFragmentedMemoryStreamAdapter
    {
        /// <summary>
        /// The stream is stored as given and handed back by GetFragmentedMemoryStream.
        /// </summary>
        void SetFragmentedMemoryStream(FragmentedMemoryStream fragmentedMemoryStream);
        FragmentedMemoryStream GetFragmentedMemoryStream();
    }
}
