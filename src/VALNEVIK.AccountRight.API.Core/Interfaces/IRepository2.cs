/*
 * Read and write repository whose writes come from IMutableRepository2, saving by UID.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IRepository2<TCompanyFile, TEntity, TKey> :
        IReadableRepository<TCompanyFile, TEntity, TKey>,
        IMutableRepository2<TCompanyFile, TEntity, TKey>
    {
    }
}
