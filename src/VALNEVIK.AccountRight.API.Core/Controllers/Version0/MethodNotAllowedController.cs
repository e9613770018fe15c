/*
 * Answers GET, POST, PUT and DELETE requests routed here with an empty 405 Method Not Allowed
 * response.
 */
#region Usings

using System.Net;
using System.Net.Http;
using System.Web.Http;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
	public class MethodNotAllowedController : ApiController
	{
		[AcceptVerbs("GET", "POST", "PUT", "DELETE")]
		public HttpResponseMessage Refuse()
		{
			return Request.CreateResponse(HttpStatusCode.MethodNotAllowed);
		}
	}
}
