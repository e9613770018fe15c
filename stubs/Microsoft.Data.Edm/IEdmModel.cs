// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
namespace Microsoft.Data.Edm
{
    /// <summary>
    /// The entity data model that OData queries are checked against.
    /// </summary>
    public interface IEdmModel
    {
    }
}
