using System;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// Reads and writes entities of a resource inside the company file's AppDomain.
    /// </summary>
    public interface IMutableControllerProxy : IReadableControllerProxy
    {
        /// <summary>
        /// Saves a new entity or updates an existing one and returns the saved entity, serialised.
        /// </summary>
        string SaveOrUpdate(Uri requestUri, string data, bool generateUris, EntityFormat entityFormat,
            OperationContext operationContext, out bool isNew, out Uri location);

        /// <summary>
        /// Deletes the entity with the given id.
        /// </summary>
        void Delete(string id, OperationContext operationContext);
    }
}
