using System;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    /// <summary>
    /// Reads and writes entities of a Version 1 resource inside the company file's AppDomain.
    /// </summary>
    public interface IMutableControllerProxy : IReadableControllerProxy
    {
        /// <summary>
        /// Saves a new entity or updates an existing one and returns the saved entity, serialised.
        /// </summary>
        string SaveOrUpdate(Uri requestUri, string serializedEntity, EntityFormat entityFormat,
            OperationContext operationContext, out bool isNew, out Uri location);

        /// <summary>
        /// Deletes the entity with the given id.
        /// </summary>
        void Delete(string id);
    }
}
