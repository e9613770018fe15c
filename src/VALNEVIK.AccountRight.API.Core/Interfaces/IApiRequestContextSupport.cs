using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Implemented by repositories that want the context of the request they serve.
    /// </summary>
    public interface IApiRequestContextSupport
    {
        void SetApiRequestContext(IApiRequestContext requestContext);

        IApiRequestLogWriter RequestLogWriter { get; }
    }
}
