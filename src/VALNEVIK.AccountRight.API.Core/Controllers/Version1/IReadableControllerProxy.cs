using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    /// <summary>
    /// Reads entities of a Version 1 resource inside the company file's AppDomain.
    /// </summary>
    public interface IReadableControllerProxy : IControllerProxy, IDisposable
    {
        /// <summary>
        /// Returns the entities matching the OData options of <paramref name="requestUri"/>, serialised.
        /// </summary>
        string GetRange(Uri requestUri, EntityFormat entityFormat);

        /// <summary>
        /// Returns the entity with the given id, serialised.
        /// </summary>
        string Get(Uri requestUri, string id, EntityFormat entityFormat);
    }
}
