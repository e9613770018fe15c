/*
 * Signals that a lookup returned an entity other than the one asked for. It has a fixed message
 * and the serialisation constructor that remoting needs.
 */
using System;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Domain.Exceptions
{
    [Serializable]
    public class ExpectedEntityNotRetrievedException : AccountRightApiBaseException
    {
        protected ExpectedEntityNotRetrievedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ExpectedEntityNotRetrievedException()
            : base("The entity retrieved is not the one requested.")
        {
        }
    }
}
