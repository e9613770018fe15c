/*
 * Tells whether a given company file, of whatever type, is read-only.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface ICompanyFileLicenceRepository<TCompanyFile>
    {
        bool IsReadOnly(TCompanyFile companyFile);
    }
}
