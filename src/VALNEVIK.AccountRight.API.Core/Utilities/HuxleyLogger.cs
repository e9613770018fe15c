/*
 * Sends Web API trace records and application log messages to one INLogWrapper; every method
 * except Flush ends in Write, which passes the level, message and exception to LogException. The
 * context-bound methods prefix messages with RequestId and CompanyFileId from the
 * ApiRequestContext property, which is read at each call. The request-bound LogError prefixes only
 * the request's correlation id.
 */
using System;
using System.Net.Http;
using System.Web.Http.Tracing;
using NLog;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Utilities
{
    public class HuxleyLogger : ITraceWriter, IServiceLogWriter, IApiRequestLogWriter
    {
        private readonly INLogWrapper _logWriter;

        public HuxleyLogger(INLogWrapper logWriter)
        {
            _logWriter = logWriter;
        }

        public IApiRequestContext ApiRequestContext { get; set; }

        public void Trace(HttpRequestMessage request, string category, TraceLevel level, Action<TraceRecord> traceAction)
        {
            // Off and a missing trace action both end the call before a record is built, so
            // nothing is written.
            if (level == TraceLevel.Off || traceAction == null)
            {
                return;
            }

            var record = new TraceRecord(request, category, level);
            // The action fills the record before it is read for formatting.
            traceAction(record);

            // TraceLevel Debug..Fatal (1..5) have the ordinals of the NLog levels of the same names
            Write(LogLevel.FromOrdinal((int)level), SplunkFormatHelper.Format(
                "RequestId", record.RequestId,
                "Category", record.Category,
                "Operator", record.Operator,
                "Operation", record.Operation,
                "Message", record.Message), record.Exception);
        }

        public void LogInformation(HttpRequestMessage request, string message)
        {
            Write(LogLevel.Info, message, null);
        }

        public void LogError(HttpRequestMessage request, LogLevel level, string message, Exception exception)
        {
            // The formatted RequestId pair and a ';' go ahead of the message.
            var prefix = SplunkFormatHelper.Format("RequestId", request.GetCorrelationId()) + ";";
            Write(level, prefix + message, exception);
        }

        public void Flush()
        {
            // Flushes all of NLog's targets through LogManager.
            LogManager.Flush();
        }

        public void LogWarning(string message)
        {
            Write(LogLevel.Warn, RequestPrefix() + message, null);
        }

        public void LogInformation(string message)
        {
            Write(LogLevel.Info, RequestPrefix() + message, null);
        }

        public void LogDebug(string message)
        {
            Write(LogLevel.Debug, RequestPrefix() + message, null);
        }

        public void LogError(LogLevel level, string message, Exception exception)
        {
            Write(level, RequestPrefix() + message, exception);
        }

        private string RequestPrefix()
        {
            var context = ApiRequestContext;
            // Without a context the prefix is empty and the message is written as given.
            return context == null
                ? string.Empty
                : SplunkFormatHelper.Format("RequestId", context.CorrelationId, "CompanyFileId", context.CompanyFileId) + ";";
        }

        private void Write(LogLevel level, string message, Exception exception)
        {
            _logWriter.LogException(level, message, exception);
        }
    }
}
