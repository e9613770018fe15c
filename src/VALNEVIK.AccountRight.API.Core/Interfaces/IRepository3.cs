namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Reads, saves and deletes entities of a company file, with the context of each operation.
    /// </summary>
    public interface IRepository3<TCompanyFile, TEntity, TKey> :
        IReadableRepository<TCompanyFile, TEntity, TKey>,
        IMutableRepository3<TCompanyFile, TEntity, TKey>
    {
    }
}
