namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Api.Diagnostics;
    using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;
    using RENVINIX.Atlas.Platform.Diagnostics.AppInsights;
    using NLog;
    using NLog.Config;
    using NLog.Targets;
    using NLog.Targets.Wrappers;
    using LogLevel = RENVINIX.Atlas.Api.Core.Diagnostics.LogLevel;

    /// <summary>
    /// Loggers are ways to gather logging data for a specific class or type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [ExcludeFromNDependAnalysis]
    internal sealed class Logger : ILoggerInternal
    {
        /// <summary>
        /// The NLog configuration.
        /// </summary>
        private readonly LoggingConfiguration configuration;

        /// <summary>
        /// The NLog logger.
        /// </summary>
        private readonly NLog.Logger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        /// <param name="className">The name of the class.</param>
        public Logger(string className)
        {
            // The configuration is captured once here. GetFileTarget and the key lookup in
            // SetFileTarget keep using this snapshot even if LogManager.Configuration is replaced
            // later, while the writes in SetFileTarget go to the current LogManager.Configuration.
            this.configuration = NLog.LogManager.Configuration;
            // Loggers are named by className, so the NLog rules that match that name decide what
            // this instance writes.
            this.logger = NLog.LogManager.GetLogger(className);
        }

        /// <summary>
        /// Gets a value indicating whether debug logging is enabled.
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return this.logger.IsDebugEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether error logging is enabled.
        /// </summary>
        public bool IsErrorEnabled
        {
            get { return this.logger.IsErrorEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether fatal logging is enabled.
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return this.logger.IsFatalEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether information logging is enabled.
        /// </summary>
        public bool IsInformationEnabled
        {
            get { return this.logger.IsInfoEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether trace logging is enabled.
        /// </summary>
        public bool IsTraceEnabled
        {
            get { return this.logger.IsTraceEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether warning logging is enabled.
        /// </summary>
        public bool IsWarningEnabled
        {
            get { return this.logger.IsWarnEnabled; }
        }

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="messageGenerator">A generator to provide the events for the message.</param>
        public void Debug(Func<string> messageGenerator)
        {
            if (messageGenerator == null)
            {
                return;
            }

            // The generator runs whether or not Debug is enabled. A null generator is ignored
            // silently rather than logged or thrown.
            this.logger.Debug(messageGenerator());
        }

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="message">A message to log.</param>
        public void Debug(string message)
        {
            this.logger.Debug(message);
        }

        /// <summary>
        /// Logs a formatted debug message.
        /// </summary>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Debug(string message, params object[] arguments)
        {
            this.logger.Debug(message, arguments);
        }
        
        /// <summary>
        /// Logs a debug message with exception detail and metrics.
        /// </summary>
        /// <param name="message">A message to log.</param>
        /// <param name="exception">The exception that has occurred.</param>
        public void Debug(string message, Exception exception)
        {
            // The exception is reported to Application Insights even when Debug is disabled,
            // because TrackException does not check the level.
            this.logger.Debug(exception, message);
            this.TrackException(exception);
        }

        /// <summary>
        /// Logs a error message.
        /// </summary>
        /// <param name="messageGenerator">A generator to provide the events for the message.</param>
        public void Error(Func<string> messageGenerator)
        {
            if (messageGenerator == null)
            {
                return;
            }

            // The generator runs whether or not Error is enabled.
            this.logger.Error(messageGenerator());
        }

        /// <summary>
        /// Logs a error message.
        /// </summary>
        /// <param name="message">A message to log.</param>
        public void Error(string message)
        {
            this.logger.Error(message);
        }

        /// <summary>
        /// Logs a formatted error message.
        /// </summary>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Error(string message, params object[] arguments)
        {
            this.logger.Error(message, arguments);
        }

        /// <summary>
        /// Logs a error message with exception detail and metrics.
        /// </summary>
        /// <param name="message">A message to log.</param>
        /// <param name="exception">The exception that has occurred.</param>
        public void Error(string message, Exception exception)
        {
            // The exception is reported to Application Insights whether or not Error logging is
            // enabled.
            this.logger.Error(exception, message);
            this.TrackException(exception);
        }

        /// <summary>
        /// Logs a information message.
        /// </summary>
        /// <param name="messageGenerator">A generator to provide the events for the message.</param>
        public void Information(Func<string> messageGenerator)
        {
            if (messageGenerator == null)
            {
                return;
            }

            // The generator runs whether or not Info is enabled.
            this.logger.Info(messageGenerator());
        }

        /// <summary>
        /// Logs a information message.
        /// </summary>
        /// <param name="message">A message to log.</param>
        public void Information(string message)
        {
            this.logger.Info(message);
        }

        /// <summary>
        /// Logs a informnation message with exception detail and metrics.
        /// </summary>
        /// <param name="message">A message to log.</param>
        /// <param name="exception">The exception that has occurred.</param>
        public void Information(string message, Exception exception)
        {
            // Even at Information level, the exception is still sent to Application Insights.
            this.logger.Info(exception, message);
            this.TrackException(exception);
        }

        /// <summary>
        /// Logs a formatted information message.
        /// </summary>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Information(string message, params object[] arguments)
        {
            this.logger.Info(message, arguments);
        }
        
        /// <summary>
        /// Sets the log level to a value.
        /// </summary>
        /// <param name="level">The level to set.</param>
        public void SetLogLevel(LogLevel level)
        {
            // The range comes from the integer values of LogLevel, so a new enum member widens the
            // loop automatically.
            var minimumValue = GetMinimumValidLogLevel();
            var maximumValue = GetMaximumValidLogLevel();
            var setLevel = (int)level;

            // This changes every logging rule in the current configuration, not only the rules for
            // this logger's name. The level therefore applies process-wide.
            foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
            {
                // Final rules are left untouched, so whatever levels they were configured with
                // survive any SetLogLevel call.
                if (!rule.Final)
                {
                    // Every level below the requested one is disabled and every level at or above
                    // it is enabled. For example, setting Warning turns off all members with a
                    // smaller integer value and turns on Warning and everything higher.
                    for (int levelAsInt = minimumValue; levelAsInt <= maximumValue; levelAsInt++)
                    {
                        if (levelAsInt < setLevel)
                        {
                            // An integer in the range that is not a named LogLevel converts to
                            // Info through the default branch, so gaps in the enum would toggle
                            // Info repeatedly.
                            rule.DisableLoggingForLevel(this.ConvertToNLogLevel((LogLevel)levelAsInt));
                        }
                        else
                        {
                            rule.EnableLoggingForLevel(this.ConvertToNLogLevel((LogLevel)levelAsInt));
                        }
                    }
                }
            }

            // Existing loggers cache their level state, so they must be reconfigured before the
            // rule changes take effect.
            LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// Logs a trace message.
        /// </summary>
        /// <param name="messageGenerator">A generator to provide the events for the message.</param>
        public void Trace(Func<string> messageGenerator)
        {
            if (messageGenerator == null)
            {
                return;
            }

            // The generator runs whether or not Trace is enabled.
            this.logger.Trace(messageGenerator());
        }

        /// <summary>
        /// Logs a trace message.
        /// </summary>
        /// <param name="message">A message to log.</param>
        public void Trace(string message)
        {
            this.logger.Trace(message);
        }

        /// <summary>
        /// Logs a trace message with exception details and metrics.
        /// </summary>
        /// <param name="message">A message to log.</param>
        /// <param name="exception">The exception that has occurred.</param>
        public void Trace(string message, Exception exception)
        {
            // The exception is reported to Application Insights even when Trace is disabled.
            this.logger.Trace(exception, message);
            this.TrackException(exception);
        }

        /// <summary>
        /// Logs a formatted trace message.
        /// </summary>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Trace(string message, params object[] arguments)
        {
            this.logger.Trace(message, arguments);
        }

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="messageGenerator">A generator to provide the events for the message.</param>
        public void Warning(Func<string> messageGenerator)
        {
            if (messageGenerator == null)
            {
                return;
            }

            // The generator runs whether or not Warn is enabled.
            this.logger.Warn(messageGenerator());
        }

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="message">A message to log.</param>
        public void Warning(string message)
        {
            this.logger.Warn(message);
        }

        /// <summary>
        /// Logs a warning message with exception detail and metrics.
        /// </summary>
        /// <param name="message">A message to log.</param>
        /// <param name="exception">The exception that has occurred.</param>
        public void Warning(string message, Exception exception)
        {
            // The exception goes to Application Insights whatever the Warn setting is.
            this.logger.Warn(exception, message);
            this.TrackException(exception);
        }

        /// <summary>
        /// Logs a formatted warning message.
        /// </summary>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Warning(string message, params object[] arguments)
        {
            this.logger.Warn(message, arguments);
        }

        /// <summary>
        /// Sets the archive above size parameter.
        /// </summary>
        /// <param name="size">The archive above size parameter.</param>
        /// <returns>True, if successful; otherwise, false.</returns>
        public bool SetArchiveAboveSize(int size)
        {
            // This is false when no target name starts with the prefix, or when the first match is
            // not an async wrapper around a FileTarget.
            var fileTarget = this.GetFileTarget();

            if (fileTarget == null)
            {
                return false;
            }

            // Reconfiguring after the property change lets loggers already created pick up the new
            // size.
            fileTarget.ArchiveAboveSize = size;
            LogManager.ReconfigExistingLoggers();

            return true;
        }

        /// <summary>
        /// Sets the file target.
        /// </summary>
        /// <param name="folderPath">The new folder path.</param>
        /// <returns>True, if successful; otherwise, false.</returns>
        public bool SetFileTarget(string folderPath)
        {
            // Get the keys
            var keys = this.configuration.Variables.Where(configurationVariable => configurationVariable.Key.StartsWith("defaultDirectory", StringComparison.Ordinal));

            // Only variables whose names start with "defaultDirectory" are redirected. When none
            // match, nothing changes but the method still returns true.
            foreach (var key in keys)
            {
                LogManager.Configuration.Variables[key.Key] = folderPath;
            }

            // Layouts that reference these variables resolve against the updated values only after
            // the loggers are reconfigured.
            LogManager.ReconfigExistingLoggers();

            return true;
        }

        /// <summary>
        /// Sets the max archive files.
        /// </summary>
        /// <param name="size">The archive file size.</param>
        /// <returns>True, if successful; otherwise, false.</returns>
        public bool SetMaxArchiveFiles(int size)
        {
            // This fails on the same conditions as SetArchiveAboveSize.
            var fileTarget = this.GetFileTarget();

            if (fileTarget == null)
            {
                return false;
            }

            // Reconfiguring after the property change lets loggers already created pick up the new
            // limit.
            fileTarget.MaxArchiveFiles = size;
            LogManager.ReconfigExistingLoggers();

            return true;
        }

        #region ILoggerInternal overloads

        /// <summary>
        /// Logs a formatted debug message with exception detail and metrics.
        /// </summary>
        /// <param name="exception">The exception that has occurred.</param>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Debug(Exception exception, string message, params object[] arguments)
        {
            // string.Format runs before anything is logged. A placeholder index beyond the
            // supplied arguments throws FormatException, and a null message throws, so neither the
            // log entry nor the exception report happens.
            var parsedMessage = string.Format(message, arguments);
            this.Debug(parsedMessage, exception);
        }

        /// <summary>
        /// Logs a formatted error message with exception detail and metrics.
        /// </summary>
        /// <param name="exception">The exception that has occurred.</param>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Error(Exception exception, string message, params object[] arguments)
        {
            // A formatting failure here throws before the error or its exception is logged or
            // reported.
            var parsedMessage = string.Format(message, arguments);
            this.Error(parsedMessage, exception);
        }

        /// <summary>
        /// Logs a formatted informnation message with exception detail and metrics.
        /// </summary>
        /// <param name="exception">The exception that has occurred.</param>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Information(Exception exception, string message, params object[] arguments)
        {
            // A formatting failure here throws before the entry is written or the exception
            // tracked.
            var parsedMessage = string.Format(message, arguments);
            this.Information(parsedMessage, exception);
        }

        /// <summary>
        /// Logs a formatted trace message with exception details and metrics.
        /// </summary>
        /// <param name="exception">The exception that has occurred.</param>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Trace(Exception exception, string message, params object[] arguments)
        {
            // A formatting failure here throws before the trace is written or the exception
            // tracked.
            var parsedMessage = string.Format(message, arguments);
            this.Trace(parsedMessage, exception);
        }

        /// <summary>
        /// Logs a formatted warning message with exception detail and metrics.
        /// </summary>
        /// <param name="exception">The exception that has occurred.</param>
        /// <param name="message">A formatted message to log.</param>
        /// <param name="arguments">Arguments for the message.</param>
        public void Warning(Exception exception, string message, params object[] arguments)
        {
            // A formatting failure here throws before the warning is written or the exception
            // tracked.
            var parsedMessage = string.Format(message, arguments);
            this.Warning(parsedMessage, exception);
        }

        #endregion

        /// <summary>
        /// Converts our LogLevel type to NLog LogLevel type.
        /// </summary>
        /// <param name="level"> The LogLevel to convert. </param>
        /// <returns> The converted NLog.LogLevel </returns>
        private NLog.LogLevel ConvertToNLogLevel(LogLevel level)
        {
            // The mapping is one to one for the named members. Anything else falls back to Info
            // instead of throwing.
            switch (level)
            {
                case LogLevel.Trace:
                    return NLog.LogLevel.Trace;
                case LogLevel.Debug:
                    return NLog.LogLevel.Debug;
                case LogLevel.Information:
                    return NLog.LogLevel.Info;
                case LogLevel.Warning:
                    return NLog.LogLevel.Warn;
                case LogLevel.Error:
                    return NLog.LogLevel.Error;
                case LogLevel.Fatal:
                    return NLog.LogLevel.Fatal;
                default:
                    return NLog.LogLevel.Info;
            }
        }

        /// <summary>
        /// Returns the file target, if any.
        /// </summary>
        /// <returns> The file target, if any. </returns>
        private FileTarget GetFileTarget()
        {
            // Only the first target whose name has the prefix is examined. A later matching target
            // is never considered, even when the first is not a wrapped FileTarget.
            foreach (var t in this.configuration.AllTargets)
            {
                if (t.Name.StartsWith("ATLASFileLogger", StringComparison.Ordinal))
                {
                    // The file target is expected to sit directly inside an AsyncTargetWrapper. A
                    // bare FileTarget or any other wrapper yields null.
                    return ((t as AsyncTargetWrapper)?.WrappedTarget) as FileTarget;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the maximum valid log level.
        /// </summary>
        /// <returns> The maximum valid log level </returns>
        private static int GetMaximumValidLogLevel()
        {
            // The cast to int[] requires the LogLevel enum to use int as its underlying type.
            var values = (int[])Enum.GetValues(typeof(LogLevel));
            return values.Max();
        }

        /// <summary>
        /// Returns the minimum valid log level.
        /// </summary>
        /// <returns> The minimum valid log level </returns>
        private static int GetMinimumValidLogLevel()
        {
            // Same int-backed assumption as the maximum.
            var values = (int[])Enum.GetValues(typeof(LogLevel));
            return values.Min();
        }
        
        /// <summary>
        /// Track logged exceptions as a metric in App Insights.
        /// </summary>
        /// <param name="ex">Exception with error details.</param>
        private void TrackException(Exception ex)
        {
            // When no client instance exists, the exception is logged but not reported, and
            // nothing throws.
            AppInsightsTelemetryClient.GetInstance()?.TrackException(ex);
        }
    }
}
