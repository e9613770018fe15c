/*
 * Logs messages at fixed levels, and logs exceptions at a chosen NLog level.
 */
using System;
using NLog;

namespace VALNEVIK.AccountRight.API.Core
{
    public interface INLogWrapper
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message);

        void LogException(LogLevel level, string message, Exception exception);
    }
}
