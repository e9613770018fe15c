using System;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public partial class ReadableControllerProxy<TEntity>
    {
        /// <summary>
        /// <see cref="Get"/> with the last modification as a plain <see cref="DateTime"/> (<see cref="DateTime.MinValue"/>
        /// when unknown), which survives the AppDomain boundary.
        /// </summary>
        public string GetWithLastModified(Uri requestUri, string id, bool generateUris, EntityFormat entityFormat, out DateTime lastModified)
        {
            DateTime? value;
            var content = Get(requestUri, id, generateUris, entityFormat, out value);
            lastModified = value ?? DateTime.MinValue;
            return content;
        }
    }
}
