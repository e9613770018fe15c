#region Usings

using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using VALNEVIK.AccountRight.API.Core.Base;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers
{
	/// <summary>
	/// Wraps another activator so that a ResourceNotSupportedException nested two levels inside an
	/// InvalidOperationException becomes a 400 response. Every other failure is rethrown unchanged.
	/// </summary>
	public class ExceptionHandlingControllerActivator : IHttpControllerActivator
	{
		private readonly IHttpControllerActivator _concreteActivator;

		public ExceptionHandlingControllerActivator(IHttpControllerActivator concreteActivator)
		{
			_concreteActivator = concreteActivator;
		}

		#region IHttpControllerActivator Members

		public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor controllerDescriptor, Type controllerType)
		{
			try
			{
				return _concreteActivator.Create(request, controllerDescriptor, controllerType);
			}
			catch (InvalidOperationException ex)
			{
				//It's calling CreateController inside the stack trace then setting the inner exception to the return.
				//Because of this we need to grab the correct one to avoid unforeseen circumstances later
				if (ex.InnerException == null)
				{
					// A bare throw keeps the original exception and stack trace for each case not
					// handled here.
					throw;
				}

				if (ex.InnerException.InnerException == null)
				{
					throw;
				}

				//Only handle the case where the resource is not supported
				var resourceNotSupportedException = ex.InnerException.InnerException as ResourceNotSupportedException;
				if (resourceNotSupportedException == null)
				{
					throw;
				}
				//The controller doesn't exist so send a bad request response with the message
				var response = request.CreateResponse(HttpStatusCode.BadRequest,
					resourceNotSupportedException.Message);
				response.Headers.Add("x-valnevik-webapiexception", "V1.0");

				// HttpResponseException makes Web API send this exact response instead of a
				// generic error.
				throw new HttpResponseException(response);
			}
		}

		#endregion
	}
}
