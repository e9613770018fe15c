/*
 * Returns entities serialised as strings in the requested EntityFormat; it is disposable, so
 * callers release it after use.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    public interface IReadableControllerProxy : IControllerProxy, IDisposable
    {
        string GetRange(Uri requestUri, EntityFormat entityFormat);

        string Get(Uri requestUri, string id, EntityFormat entityFormat);
    }
}
