using System;
using NLog;

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// The NLog logger of the service. Info, Warn and Error have the signatures of <see cref="Logger"/>.
    /// </summary>
    public interface INLogWrapper
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message);

        void LogException(LogLevel level, string message, Exception exception);
    }
}
