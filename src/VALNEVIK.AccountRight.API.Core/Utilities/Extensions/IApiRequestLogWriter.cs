/*
 * Logging contract whose messages are tied to the ApiRequestContext property, which callers set
 * per request; LogError takes its NLog level and exception explicitly.
 */
using System;
using NLog;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Extensions
{
    public interface IApiRequestLogWriter
    {
        IApiRequestContext ApiRequestContext { get; set; }

        void LogWarning(string message);

        void LogInformation(string message);

        void LogDebug(string message);

        void LogError(LogLevel level, string message, Exception exception);
    }
}
