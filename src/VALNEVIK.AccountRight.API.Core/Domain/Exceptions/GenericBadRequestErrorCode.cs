namespace VALNEVIK.AccountRight.API.Core.Domain.Exceptions
{
    /// <summary>
    /// Why a <see cref="BadRequestException"/> was thrown.
    /// </summary>
    public enum GenericBadRequestErrorCode
    {
        /// <summary>
        /// A parameter the request needs has no value.
        /// </summary>
        MissingValueForKey = 1
    }
}
