/*
 * Runs a request against a company file and returns its response.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IOperationRepository<TCompanyFile, TRequest, TResponse>
    {
        TResponse Execute(TCompanyFile companyFile, TRequest request);
    }
}
