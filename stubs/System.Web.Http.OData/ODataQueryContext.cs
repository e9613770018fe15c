// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using Microsoft.Data.Edm;

namespace System.Web.Http.OData
{
    /// <summary>
    /// The model and the element type that an OData query applies to.
    /// </summary>
    public class ODataQueryContext
    {
        public ODataQueryContext(IEdmModel model, Type elementClrType)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (elementClrType == null)
            {
                throw new ArgumentNullException("elementClrType");
            }
        }
    }
}
