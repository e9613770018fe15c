/*
 * Runs one operation from a serialised request string and returns the serialised result in the
 * given format.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public interface IOperationControllerProxy : IControllerProxy, IDisposable
    {
        string Process(Uri requestUri, string request, bool generateUris, EntityFormat entityFormat);
    }
}
