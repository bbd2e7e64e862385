using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Methods for manipulating the cursor
    /// </summary>
    public interface ISessionCursorService
    {
        /// <summary>
        /// Move the cursor
        /// </summary>
        /// <param name="compositeSession"></param>
        /// <param name="timestamp">Timestamp to move the cursor to</param>
        void MoveCursor(ICompositeSession compositeSession, long timestamp);

        /// <summary>
        /// Move the cursor
        /// </summary>
        /// <param name="compositeSessionKey">Key of the composite session to move the cursor within</param>
        /// <param name="timestamp">Timestamp to move the cursor to</param>
        void MoveCursor(CompositeSessionKey compositeSessionKey, long timestamp);
    }
}
