using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Creates the <see cref="IApiRequestContext"/> of each request.
    /// </summary>
    public interface IApiRequestContextFactory
    {
        IApiRequestContext CreateRequestContext();
    }
}
