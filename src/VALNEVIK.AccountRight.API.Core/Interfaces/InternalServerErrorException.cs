/*
 * A server error whose message is chosen from an InternalServerErrorCode. The code itself is not
 * kept on the exception.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Base;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    [Serializable]
    public class InternalServerErrorException : AccountRightApiBaseException
    {
        protected InternalServerErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public InternalServerErrorException(InternalServerErrorCode errorCode)
            : base(GetMessage(errorCode))
        {
        }

        private static string GetMessage(InternalServerErrorCode errorCode)
        {
            switch (errorCode)
            {
                case InternalServerErrorCode.CompanyFileCorrupted:
                    return "The company file may be corrupted.";
                case InternalServerErrorCode.CompanyFileLocked:
                    return "The company file is locked.";
                case InternalServerErrorCode.UnexpectedXmlError:
                    return "The library service returned an unexpected error.";
                // Handles both CommunicationError and any value outside the enum, such as a cast
                // 0.
                default:
                    return "The library service could not be reached.";
            }
        }
    }
}
