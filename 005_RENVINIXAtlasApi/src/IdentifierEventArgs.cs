using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Names the item (session, container, request) an event is about.
    /// </summary>
    public class IdentifierEventArgs<T> : EventArgs
    {
        public IdentifierEventArgs(T identifier)
        {
            this.Identifier = identifier;
        }

        public T Identifier { get; }
    }
}
