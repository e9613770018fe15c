/*
 * Creates a company file instance from a connection context, returning a disposable
 * IApiCompanyFile.
 */
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface ICompanyFileInstantiator
    {
        IApiCompanyFile CreateCompanyFileInstance(CompanyFileConnectionContext connectionContext);
    }
}
