using System;

namespace RENVINIX.Atlas.Api.Extensions
{
    public interface IThreadNamingHelper
    {
        /// <summary>
        ///     Prepends the <see name="action" /> with the logic to name (or rename) the thread that the action is taking place on
        /// </summary>
        Action PrependThreadNamingAction(string name, Action action);
    }
}
