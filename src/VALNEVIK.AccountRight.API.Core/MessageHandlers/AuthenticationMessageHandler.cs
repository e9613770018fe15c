using System.Net.Http;
using Autofac;
using VALNEVIK.AccountRight.API.Core.Security;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    /// <summary>
    /// Used for user authentication.
    /// </summary>
    public class AuthenticationMessageHandler : AuthenticationMessageHandlerBase
    {
        /// <summary>
        /// Null when the single-argument constructor is used; the provider is then resolved per
        /// request.
        /// </summary>
        private IAuthenticationProvider _authenticationProvider;


        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationMessageHandler" /> class.
        /// </summary>
        /// <param name="logWriter">The log writer.</param>
        public AuthenticationMessageHandler(IServiceLogWriter logWriter)
            : base(logWriter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationMessageHandler" /> class.
        /// </summary>
        /// <param name="authenticationProvider">The authentication provider.</param>
        /// <param name="logWriter">The log writer.</param>
        public AuthenticationMessageHandler(IAuthenticationProvider authenticationProvider, IServiceLogWriter logWriter)
            : base(logWriter)
        {
            _authenticationProvider = authenticationProvider;
        }

        /// <summary>
        /// Resolves the authentication provider.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>An <see cref="IAuthenticationProvider" /> instance.</returns>
        protected override IAuthenticationProvider ResolveAuthenticationProvider(HttpRequestMessage request)
        {
            // A provider given to the constructor always wins over the request's authentication
            // method.
            if (_authenticationProvider != null)
            {
                return _authenticationProvider;
            }

            AuthenticationMethod authMethod = request.GetAuthenticationMethod();
            // Resolves from the request's own dependency scope, so providers registered
            // InstancePerApiRequest belong to this request. ResolveKeyed throws if no provider is
            // registered for authMethod.
            var componentContext = (IComponentContext)request.GetDependencyScope().GetService(typeof(IComponentContext));
            return componentContext.ResolveKeyed<IAuthenticationProvider>(authMethod);
        }
    }
}
