// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
namespace System.Web.Http.OData.Query
{
    /// <summary>
    /// Settings for applying query options.
    /// </summary>
    public class ODataQuerySettings
    {
    }
}
