using System;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public static class ReadableControllerProxyExtensions
    {
        /// <summary>
        /// Returns the entity with the given id, serialised, and when it was last modified (null when unknown).
        /// Runs on the caller's side of the AppDomain boundary, so that only a plain <see cref="DateTime"/> crosses it.
        /// </summary>
        public static string Get(this IReadableControllerProxy proxy, Uri requestUri, string id, bool generateUris,
            EntityFormat entityFormat, out DateTime? lastModified)
        {
            DateTime value;
            var content = proxy.GetWithLastModified(requestUri, id, generateUris, entityFormat, out value);
            lastModified = value == DateTime.MinValue ? (DateTime?)null : value;
            return content;
        }
    }
}
