/*
 * Read and write repository whose writes come from IMutableRepository3, taking an
 * OperationContext.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IRepository3<TCompanyFile, TEntity, TKey> :
        IReadableRepository<TCompanyFile, TEntity, TKey>,
        IMutableRepository3<TCompanyFile, TEntity, TKey>
    {
    }
}
