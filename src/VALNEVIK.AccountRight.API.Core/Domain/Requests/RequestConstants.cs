/*
 * Shared names of query string parameters used in requests.
 */
namespace VALNEVIK.AccountRight.API.Core.Domain.Requests
{
    public static class RequestConstants
    {
        public const string UriParameterTop = "$top";
    }
}
