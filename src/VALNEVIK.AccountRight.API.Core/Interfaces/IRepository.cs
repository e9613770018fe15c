namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Reads, saves and deletes entities of a company file (Version1 API).
    /// </summary>
    public interface IRepository<TCompanyFile, TEntity, TKey> :
        IReadableRepository<TCompanyFile, TEntity, TKey>,
        IMutableRepository<TCompanyFile, TEntity, TKey>
    {
    }
}
