#region Usings

using System.Web.Http;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
	public class MethodNotAllowedController : ApiController
	{
	}
}
