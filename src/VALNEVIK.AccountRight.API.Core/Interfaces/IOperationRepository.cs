namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Runs an operation on a company file.
    /// </summary>
    public interface IOperationRepository<TCompanyFile, TRequest, TResponse>
    {
        TResponse Execute(TCompanyFile companyFile, TRequest request);
    }
}
