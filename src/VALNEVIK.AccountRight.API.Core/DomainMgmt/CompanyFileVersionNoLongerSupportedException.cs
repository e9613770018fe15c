/*
 * Signals a company file version the API no longer supports; ExceptionToMessage turns it into an
 * HTTP 501 response.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    [Serializable]
    public class CompanyFileVersionNoLongerSupportedException : Exception
    {
        /// <summary>
        /// Lets the serializable exception be rebuilt from serialized data.
        /// </summary>
        protected CompanyFileVersionNoLongerSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public CompanyFileVersionNoLongerSupportedException()
        {
        }
    }
}
