/*
 * Creates a new request context for each incoming request.
 */
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core
{
    public interface IApiRequestContextFactory
    {
        IApiRequestContext CreateRequestContext();
    }
}
