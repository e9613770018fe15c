/*
 * Pairs a fixed try-again-later message with a cause; its only public constructor takes that cause
 * and keeps it as InnerException.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class ServerTemporarilyUnavailableException : AccountRightApiBaseException
    {
        protected ServerTemporarilyUnavailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ServerTemporarilyUnavailableException(Exception inner)
            : base("The server is temporarily unavailable, please try again later.", inner)
        {
        }
    }
}
