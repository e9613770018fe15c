// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using Microsoft.Data.Edm;

namespace System.Web.Http.OData.Builder
{
    /// <summary>
    /// Builds the <see cref="IEdmModel"/> of the entity sets added to it.
    /// </summary>
    public class ODataConventionModelBuilder
    {
        /// <summary>
        /// Names the entity set <paramref name="name"/> of <typeparamref name="TEntityType"/>.
        /// </summary>
        public void EntitySet<TEntityType>(string name) where TEntityType : class
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
        }

        public IEdmModel GetEdmModel()
        {
            return new ConventionEdmModel();
        }
    }
}
