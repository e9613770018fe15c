using System;
using VALNEVIK.AccountRight.API.Core.Base;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Thrown when a company file or the library service fails; answered with 500 Internal Server Error.
    /// </summary>
    [Serializable]
    public class InternalServerErrorException : AccountRightApiBaseException
    {
        private const string ErrorCodeKey = "ErrorCode";

        public InternalServerErrorException(InternalServerErrorCode errorCode)
            : base(GetMessage(errorCode))
        {
            ErrorCode = errorCode;
        }

        protected InternalServerErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorCode = (InternalServerErrorCode)info.GetValue(ErrorCodeKey, typeof(InternalServerErrorCode));
        }

        public InternalServerErrorCode ErrorCode { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ErrorCodeKey, ErrorCode, typeof(InternalServerErrorCode));
            base.GetObjectData(info, context);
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
                case InternalServerErrorCode.CommunicationError:
                    return "The library service could not be reached.";
                default:
                    return "Internal server error.";
            }
        }
    }
}
