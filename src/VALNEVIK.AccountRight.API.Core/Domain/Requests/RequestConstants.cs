namespace VALNEVIK.AccountRight.API.Core.Domain.Requests
{
    /// <summary>
    /// Names of the request parameters the API reads.
    /// </summary>
    public static class RequestConstants
    {
        public const string UriParameterTop = "$top";
    }
}
