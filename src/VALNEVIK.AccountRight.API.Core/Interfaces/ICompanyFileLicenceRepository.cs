namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Licence checks on an open company file.
    /// </summary>
    public interface ICompanyFileLicenceRepository<TCompanyFile>
    {
        bool IsReadOnly(TCompanyFile companyFile);
    }
}
