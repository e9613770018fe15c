using System;
using System.Net.Http;
using NLog;

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Service-wide log writer used by the message handlers and filters.
    /// </summary>
    public interface IServiceLogWriter
    {
        void LogInformation(HttpRequestMessage request, string message);

        void LogError(HttpRequestMessage request, LogLevel level, string message, Exception exception);

        void Flush();
    }
}
