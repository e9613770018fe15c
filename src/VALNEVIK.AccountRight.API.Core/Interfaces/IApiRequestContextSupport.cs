/*
 * Lets a component receive the request context after construction and expose the request log
 * writer it uses.
 */
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IApiRequestContextSupport
    {
        void SetApiRequestContext(IApiRequestContext requestContext);

        IApiRequestLogWriter RequestLogWriter { get; }
    }
}
