using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// Reads entities of a resource inside the company file's AppDomain.
    /// </summary>
    public interface IReadableControllerProxy : IControllerProxy, IDisposable
    {
        /// <summary>
        /// Returns the entities of the resource (one page of them when <paramref name="isPaged"/>), serialised.
        /// </summary>
        string GetRange(Uri requestUri, bool isPaged, bool generateUris, EntityFormat entityFormat);

        /// <summary>
        /// Returns the entity with the given id, serialised, and when it was last modified (<see cref="DateTime.MinValue"/>
        /// when unknown). Controllers call it through <see cref="ReadableControllerProxyExtensions.Get"/>: a Nullable
        /// out parameter comes back empty from Mono's cross-AppDomain calls.
        /// </summary>
        string GetWithLastModified(Uri requestUri, string id, bool generateUris, EntityFormat entityFormat, out DateTime lastModified);
    }
}
