namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Saves and deletes entities of a company file, identified by their UID.
    /// </summary>
    public interface IMutableRepository2<TCompanyFile, TEntity, TKey>
    {
        TEntity SaveByUid(TCompanyFile companyFile, TEntity entity);

        void Delete(TCompanyFile companyFile, TKey id);
    }
}
