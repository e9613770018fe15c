namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Reads, saves and deletes entities of a company file, identified by their UID.
    /// </summary>
    public interface IRepository2<TCompanyFile, TEntity, TKey> :
        IReadableRepository<TCompanyFile, TEntity, TKey>,
        IMutableRepository2<TCompanyFile, TEntity, TKey>
    {
    }
}
