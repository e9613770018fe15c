// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// Stands for AccountRight's licence check, which can't be had here: every company file is read-only.
    /// </summary>
    public class CompanyFileLicenceRepository : ICompanyFileLicenceRepository<IApiCompanyFile>
    {
        public bool IsReadOnly(IApiCompanyFile companyFile)
        {
            return true;
        }
    }
}
