/*
 * Times the span from construction to Dispose, for use in a using block, and logs "operation took
 * N milliseconds" at Info through the writer.
 */
using System;
using System.Diagnostics;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics
{
    public class StopwatchProfiling : IDisposable
    {
        private readonly IApiRequestLogWriter _logWriter;
        private readonly string _operation;
        private readonly Stopwatch _stopwatch;

        public StopwatchProfiling(IApiRequestLogWriter logWriter, string operation)
        {
            _logWriter = logWriter;
            _operation = operation;
            _stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            // With no writer the clock still stops, but nothing is logged.
            if (_logWriter != null)
            {
                _logWriter.LogInformation(string.Format("{0} took {1} milliseconds", _operation, _stopwatch.ElapsedMilliseconds));
            }
        }
    }
}
