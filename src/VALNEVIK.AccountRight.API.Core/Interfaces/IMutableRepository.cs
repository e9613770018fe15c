/*
 * Write half of IRepository: Save takes and returns an entity; Delete takes a key.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IMutableRepository<TCompanyFile, TEntity, TKey>
    {
        TEntity Save(TCompanyFile companyFile, TEntity entity);

        void Delete(TCompanyFile companyFile, TKey id);
    }
}
