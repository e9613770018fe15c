/*
 * A not-found error whose message is chosen from a ResourceNotFoundErrorCode. Only the message is
 * kept, not the code, and the exception has the serialisation constructor that remoting needs.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Base;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    [Serializable]
    public class ResourceNotFoundException : AccountRightApiBaseException
    {
        protected ResourceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ResourceNotFoundException(ResourceNotFoundErrorCode errorCode)
            : base(GetMessage(errorCode))
        {
        }

        /// <summary>
        /// Maps each named reason to fixed text. The switch lists seven of the eight codes
        /// explicitly; CompanyFileNotFound falls to default.
        /// </summary>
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
                // Also taken by undefined values, so a cast 0 reads as "company file not found".
                default:
                    return "The company file was not found.";
            }
        }
    }
}
