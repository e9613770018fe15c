/*
 * Read and write repository: IReadableRepository plus IMutableRepository over the same type
 * arguments.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IRepository<TCompanyFile, TEntity, TKey> :
        IReadableRepository<TCompanyFile, TEntity, TKey>,
        IMutableRepository<TCompanyFile, TEntity, TKey>
    {
    }
}
