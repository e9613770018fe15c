namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Saves and deletes entities of a company file (Version1 API).
    /// </summary>
    public interface IMutableRepository<TCompanyFile, TEntity, TKey>
    {
        TEntity Save(TCompanyFile companyFile, TEntity entity);

        void Delete(TCompanyFile companyFile, TKey id);
    }
}
