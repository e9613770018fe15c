/*
 * Unlike the Version1 proxy, range reads take paging and URI flags, and a single read also returns
 * the entity's last-modified time.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public interface IReadableControllerProxy : IControllerProxy, IDisposable
    {
        string GetRange(Uri requestUri, bool isPaged, bool generateUris, EntityFormat entityFormat);

        string GetWithLastModified(Uri requestUri, string id, bool generateUris, EntityFormat entityFormat, out DateTime lastModified);
    }
}
