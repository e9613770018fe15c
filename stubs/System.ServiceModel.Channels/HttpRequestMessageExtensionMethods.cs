// Stand-in for System.ServiceModel.Channels.HttpRequestMessageExtensionMethods.SetUserPrincipal, which Mono's
// System.ServiceModel lacks. It is declared in the namespace of its caller (AuthenticationProviderBase), so the
// compiler binds the call to it before the reference assembly's, and hands the principal to Web API's request context.
using System.Net.Http;
using System.Security.Principal;
using System.Web.Http;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    public static class HttpRequestMessageExtensionMethods
    {
        public static void SetUserPrincipal(this HttpRequestMessage request, IPrincipal principal)
        {
            request.GetRequestContext().Principal = principal;
        }
    }
}
