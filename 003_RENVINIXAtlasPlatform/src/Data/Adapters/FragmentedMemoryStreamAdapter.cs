/*
 * Holds a single FragmentedMemoryStream reference that can be swapped. The constructor stores its
 * argument through SetFragmentedMemoryStream, and GetFragmentedMemoryStream returns whatever was
 * stored last, null included.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal class FragmentedMemoryStreamAdapter : IFragmentedMemoryStreamAdapter
    {
        #region Fields

        /// <summary>
        /// Not readonly, because SetFragmentedMemoryStream can replace it at any time. There is no
        /// null check on assignment.
        /// </summary>
        private MESL.SqlRace.Common.FragmentedMemoryStream fragmentedMemoryStream;

        #endregion

        #region Constructors

        public FragmentedMemoryStreamAdapter(MESL.SqlRace.Common.FragmentedMemoryStream fragmentedMemoryStream)
        {
            SetFragmentedMemoryStream(fragmentedMemoryStream);
        }

        #endregion

        #region IFragmentedMemoryStreamAdapter Members

        public void SetFragmentedMemoryStream(MESL.SqlRace.Common.FragmentedMemoryStream fragmentedMemoryStream)
        {
            this.fragmentedMemoryStream = fragmentedMemoryStream;
        }

        public MESL.SqlRace.Common.FragmentedMemoryStream GetFragmentedMemoryStream()
        {
            return fragmentedMemoryStream;
        }

        #endregion
    }
}
