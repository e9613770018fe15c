/*
 * Contract for logging against an HTTP request: information messages, errors with an NLog level
 * and exception, and Flush.
 */
using System;
using System.Net.Http;
using NLog;

namespace VALNEVIK.AccountRight.API.Core
{
    public interface IServiceLogWriter
    {
        void LogInformation(HttpRequestMessage request, string message);

        void LogError(HttpRequestMessage request, LogLevel level, string message, Exception exception);

        void Flush();
    }
}
