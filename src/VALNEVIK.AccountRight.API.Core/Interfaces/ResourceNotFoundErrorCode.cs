/*
 * Not-found reasons with explicit values from 1 to 8.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public enum ResourceNotFoundErrorCode
    {
        ResourceNotFound = 1,
        UriResourceNotFoundErrorCode = 2,
        CallNotFound = 3,
        InvalidParameter = 4,
        Value = 5,
        DomainTokenKeyNotFound = 6,
        CompanyFileDataMismatchError = 7,
        CompanyFileNotFound = 8
    }
}
