/*
 * Exception carrying an InitialisationResult. No message is passed, so Message is the base
 * Exception default.
 */
using System;

namespace RENVINIX.Atlas.Api.Exceptions
{
    public sealed class FatalInitialisationException : Exception
    {
        public FatalInitialisationException(InitialisationResult initialisationResult)
        {
            this.InitialisationResult = initialisationResult;
        }

        public InitialisationResult InitialisationResult { get; private set; }
    }
}
