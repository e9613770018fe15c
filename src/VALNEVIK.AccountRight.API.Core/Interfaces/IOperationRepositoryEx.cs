/*
 * Adds to IOperationRepository a paged read of responses, a read by id, and an update taking an
 * OperationContext; both reads receive the request URI as a string.
 */
using System.Web.Http.OData;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IOperationRepositoryEx<TCompanyFile, TRequest, TResponse> : IOperationRepository<TCompanyFile, TRequest, TResponse>
    {
        PageResult<TResponse> GetRange(TCompanyFile companyFile, string requestUri);

        TResponse Get(TCompanyFile companyFile, string id, string requestUri);

        TResponse Update(TCompanyFile companyFile, TRequest request, OperationContext operationContext);
    }
}
