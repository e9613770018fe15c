/*
 * Base of several API exceptions; the protected constructor lets subclasses deserialise through
 * Exception, and the public ones hand message and inner exception straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class AccountRightApiBaseException : Exception
    {
        protected AccountRightApiBaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public AccountRightApiBaseException(string message)
            : base(message)
        {
        }

        public AccountRightApiBaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
