/*
 * Adds saving and deleting to the Version2 read proxy; SaveOrUpdate reports through out parameters
 * whether it created the entity and where it lives.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public interface IMutableControllerProxy : IReadableControllerProxy
    {
        string SaveOrUpdate(Uri requestUri, string data, bool generateUris, EntityFormat entityFormat,
            OperationContext operationContext, out bool isNew, out Uri location);

        void Delete(string id, OperationContext operationContext);
    }
}
