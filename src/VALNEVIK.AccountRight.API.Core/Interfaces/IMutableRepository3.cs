/*
 * Write half of IRepository3: like IMutableRepository, but both Save and Delete also receive an
 * OperationContext.
 */
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IMutableRepository3<TCompanyFile, TEntity, TKey>
    {
        TEntity Save(TCompanyFile companyFile, OperationContext operationContext, TEntity entity);

        void Delete(TCompanyFile companyFile, OperationContext operationContext, TKey id);
    }
}
