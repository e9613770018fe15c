/*
 * Error codes for generic bad-request failures, read by BadRequestException.
 */
namespace VALNEVIK.AccountRight.API.Core.Domain.Exceptions
{
    public enum GenericBadRequestErrorCode
    {
        MissingValueForKey = 1
    }
}
