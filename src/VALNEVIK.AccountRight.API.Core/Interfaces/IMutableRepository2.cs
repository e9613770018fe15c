/*
 * Write half of IRepository2: like IMutableRepository, but saving through SaveByUid.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IMutableRepository2<TCompanyFile, TEntity, TKey>
    {
        TEntity SaveByUid(TCompanyFile companyFile, TEntity entity);

        void Delete(TCompanyFile companyFile, TKey id);
    }
}
