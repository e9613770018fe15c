// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using System.Collections.Generic;
using Microsoft.Data.Edm;

namespace System.Web.Http.OData.Builder
{
    /// <summary>
    /// Builds an <see cref="IEdmModel"/> from the entity sets added to it.
    /// </summary>
    public class ODataConventionModelBuilder
    {
        private readonly Dictionary<string, Type> _entitySets = new Dictionary<string, Type>();

        /// <summary>
        /// Adds (or replaces) the entity set <paramref name="name"/> of <typeparamref name="TEntityType"/>.
        /// </summary>
        public void EntitySet<TEntityType>(string name) where TEntityType : class
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            _entitySets[name] = typeof(TEntityType);
        }

        public IEdmModel GetEdmModel()
        {
            return new ConventionEdmModel(_entitySets);
        }
    }
}
