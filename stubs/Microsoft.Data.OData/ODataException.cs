// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using System.Runtime.Serialization;

namespace Microsoft.Data.OData
{
    /// <summary>
    /// An invalid OData request, such as a malformed query option.
    /// </summary>
    [Serializable]
    public class ODataException : InvalidOperationException
    {
        public ODataException(string message)
            : base(message)
        {
        }

        public ODataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ODataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
