using System;
using VALNEVIK.AccountRight.API.Core.Base;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Thrown when the resource or company file a request names does not exist; answered with 404 Not Found.
    /// </summary>
    [Serializable]
    public class ResourceNotFoundException : AccountRightApiBaseException
    {
        private const string ErrorCodeKey = "ErrorCode";

        public ResourceNotFoundException(ResourceNotFoundErrorCode errorCode)
            : base(GetMessage(errorCode))
        {
            ErrorCode = errorCode;
        }

        protected ResourceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorCode = (ResourceNotFoundErrorCode)info.GetValue(ErrorCodeKey, typeof(ResourceNotFoundErrorCode));
        }

        public ResourceNotFoundErrorCode ErrorCode { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ErrorCodeKey, ErrorCode, typeof(ResourceNotFoundErrorCode));
            base.GetObjectData(info, context);
        }

        private static string GetMessage(ResourceNotFoundErrorCode errorCode)
        {
            switch (errorCode)
            {
                case ResourceNotFoundErrorCode.ResourceNotFound:
                    return "The requested resource was not found.";
                case ResourceNotFoundErrorCode.UriResourceNotFoundErrorCode:
                    return "No entity was found for the requested URI.";
                case ResourceNotFoundErrorCode.CallNotFound:
                    return "The requested call is not available for this resource.";
                case ResourceNotFoundErrorCode.InvalidParameter:
                    return "No result was found for the given parameters.";
                case ResourceNotFoundErrorCode.Value:
                    return "No entity was found for the given value.";
                case ResourceNotFoundErrorCode.DomainTokenKeyNotFound:
                    return "The product version of the company file is not supported.";
                case ResourceNotFoundErrorCode.CompanyFileDataMismatchError:
                    return "The company file data does not match the installed AccountRight version.";
                case ResourceNotFoundErrorCode.CompanyFileNotFound:
                    return "The company file was not found.";
                default:
                    return "Resource not found.";
            }
        }
    }
}
