using System.Net.Http;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    /// <summary>
    /// An authentication provider that tells refused clients how to authenticate.
    /// </summary>
    public interface ISupportsRequireAuthenticationHeader
    {
        void AddRequireAuthenticationHeaderTo(HttpResponseMessage response);
    }
}
