using System;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Parameters
{
    /// <summary>
    /// A unique semi-compound key used to identify groups either globally or specific to an application.
    /// </summary>
    interface IParameterGroupCacheEntry : IEquatable<IParameterGroupCacheEntry>
    {
        /// <summary>
        /// The application corresponding to the group.
        /// </summary>
        string Application { get; }

        /// <summary>
        /// Identifier including an application.
        /// Used to order a enumerable of IParameterGroupCacheEntry when converting to a dictionary 
        /// to determine the application order of precedence for attributing the final value for the 
        /// converted identifier (i.e: last one wins).
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// The portion of a group identifier following the '.' (after an application placeholder).
        /// May match with <see cref="Application"/>, or be a system group (e.g: FOLDERS). 
        /// This is not a true key though because an application could reference another application,
        /// so this cannot be relied to be unique over <see cref="IdentifierWithoutApplication"/> + <see cref="Application"/>.
        /// </summary>
        string IdentifierWithoutApplication { get; }
    }
}
