using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Opens company files from a connection context.
    /// </summary>
    public interface ICompanyFileInstantiator
    {
        IApiCompanyFile CreateCompanyFileInstance(CompanyFileConnectionContext connectionContext);
    }
}
