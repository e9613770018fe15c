using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class AccountRightApiBaseException : Exception
    {
        public AccountRightApiBaseException(string message)
            : base(message)
        {
        }

        public AccountRightApiBaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected AccountRightApiBaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
