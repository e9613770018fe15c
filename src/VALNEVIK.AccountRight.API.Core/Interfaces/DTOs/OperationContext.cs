/*
 * A serialisable value that describes the HTTP method, target id and warning handling of an
 * operation.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    [Serializable]
    public class OperationContext
    {
        public string HttpMethod { get; set; }

        public Guid? Id { get; set; }

        public bool WarningsAsErrors { get; set; }
    }
}
