using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// Runs an operation resource inside the company file's AppDomain.
    /// </summary>
    public interface IOperationControllerProxy : IControllerProxy, IDisposable
    {
        /// <summary>
        /// Processes the serialised request and returns the serialised response.
        /// </summary>
        string Process(Uri requestUri, string request, bool generateUris, EntityFormat entityFormat);
    }
}
