/*
 * Declares a leveled logging contract. Flags report whether each level is enabled, and SetLogLevel
 * changes the threshold. Trace, Debug, Information, Warning and Error each offer four overloads: a
 * message generator, plain text, text with an exception, and text with format arguments.
 */
using System;

namespace RENVINIX.Atlas.Api.Core.Diagnostics
{
    public interface ILogger
    {
        bool IsDebugEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }

        bool IsInformationEnabled { get; }

        bool IsTraceEnabled { get; }

        bool IsWarningEnabled { get; }

        /// <summary>
        /// Takes a generator instead of a built string, so the implementation decides whether the
        /// message is built.
        /// </summary>
        void Debug(Func<string> messageGenerator);

        void Debug(string message);

        void Debug(string message, Exception exception);

        /// <summary>
        /// The params overload passes the arguments along with the message; how they are applied is
        /// up to the implementation.
        /// </summary>
        void Debug(string message, params object[] arguments);

        void Error(Func<string> messageGenerator);

        void Error(string message);

        void Error(string message, Exception exception);

        void Error(string message, params object[] arguments);

        void Information(Func<string> messageGenerator);

        void Information(string message);

        void Information(string message, Exception exception);

        void Information(string message, params object[] arguments);

        /// <summary>
        /// Takes a LogLevel, whose members rank from Trace up to Fatal.
        /// </summary>
        void SetLogLevel(LogLevel level);

        void Trace(Func<string> messageGenerator);

        void Trace(string message);

        void Trace(string message, Exception exception);

        void Trace(string message, params object[] arguments);

        void Warning(Func<string> messageGenerator);

        void Warning(string message);

        void Warning(string message, Exception exception);

        void Warning(string message, params object[] arguments);
    }
}
