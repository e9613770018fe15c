/*
 * Read half of the repositories: one entity by key, or many through OData query options, a
 * top/skip page (skip may be null) with query parameters, or parameters with two unscoped flags.
 */
using System.Collections.Generic;
using System.Web.Http.OData.Query;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IReadableRepository<TCompanyFile, TEntity, TKey>
    {
        TEntity Get(TCompanyFile companyFile, TKey id);

        IEnumerable<TEntity> GetRange(TCompanyFile companyFile, ODataQueryOptions<TEntity> options);

        IEnumerable<TEntity> GetRange(TCompanyFile companyFile, int top, int? skip, IDictionary<string, string> queryParameters);

        IEnumerable<TEntity> GetRange(TCompanyFile companyFile, IDictionary<string, string> queryParameters, bool restrictUnscoped, bool userWantsOnlyUnscoped);
    }
}
