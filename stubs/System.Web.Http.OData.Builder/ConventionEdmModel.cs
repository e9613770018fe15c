// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using Microsoft.Data.Edm;

namespace System.Web.Http.OData.Builder
{
    /// <summary>
    /// The model built by <see cref="ODataConventionModelBuilder"/>: queries are bound to the element type itself.
    /// </summary>
    internal sealed class ConventionEdmModel : IEdmModel
    {
    }
}
