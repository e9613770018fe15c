/*
 * Lets an implementer add its authentication-required header to an HTTP response.
 */
using System.Net.Http;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    public interface ISupportsRequireAuthenticationHeader
    {
        void AddRequireAuthenticationHeaderTo(HttpResponseMessage response);
    }
}
