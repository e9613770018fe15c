/*
 * Uses one fixed message saying the resource is unsupported by the company file's AccountRight
 * version; one public constructor also keeps a cause as InnerException, and the protected one
 * supports deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class ResourceNotSupportedException : AccountRightApiBaseException
    {
        private const string DefaultMessage = "The requested resource is not supported by this company file's version of AccountRight.";

        protected ResourceNotSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ResourceNotSupportedException()
            : base(DefaultMessage)
        {
        }

        public ResourceNotSupportedException(Exception inner)
            : base(DefaultMessage, inner)
        {
        }
    }
}
