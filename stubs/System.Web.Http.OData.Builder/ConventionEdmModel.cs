// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Edm;

namespace System.Web.Http.OData.Builder
{
    /// <summary>
    /// The model built by <see cref="ODataConventionModelBuilder"/>: its entity sets, by name.
    /// </summary>
    internal sealed class ConventionEdmModel : IEdmModel
    {
        private readonly Dictionary<string, Type> _entitySets;

        public ConventionEdmModel(IDictionary<string, Type> entitySets)
        {
            _entitySets = new Dictionary<string, Type>(entitySets);
        }

        public bool ContainsType(Type clrType)
        {
            return _entitySets.Values.Any(t => t == clrType);
        }
    }
}
