#region Usings

using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Controllers.Version0;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
	/// <summary>
	/// Base controller which supports mutable (read-write) resources.
	/// </summary>
	/// <typeparam name="TEntity">The type of the entity.</typeparam>
	public abstract class MutableBaseController<TEntity, TProxy> :
		ReadableBaseController<TEntity, TProxy>
		, IMutableBaseController
		where TEntity : class, IEntity<string>, IUriEntity
		where TProxy : MutableControllerProxy<TEntity>
	{
		/// <summary>
		/// This is null when the readable proxy does not implement IMutableControllerProxy. In that
		/// case every write action below fails with a NullReferenceException.
		/// </summary>
		protected IMutableControllerProxy MutableProxy => ReadableProxy as IMutableControllerProxy;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="MutableBaseController{TEntity,TProxy}"/> class.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		[ExcludeFromCoverage("Null Implementation")]
		protected MutableBaseController(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="MutableBaseController{TEntity,TProxy}"/> class.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="huxleyDomainManager">The huxley domain manager.</param>
		protected MutableBaseController(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager)
			: base(configuration, requestContext, huxleyDomainManager)
		{
		}

		#region Internal Helper Methods

		/// <summary>
		/// Shared by POST and PUT. The proxy decides whether the entity is new, which
		/// CreateResponseMessage receives, and supplies the URI used for the Location header.
		/// </summary>
		private HttpResponseMessage SaveOrUpdate(string instance, OperationContext operationContext)
		{
			var format = GetContentType();
			bool isNew;
			Uri uri;
			// The request content type selects both the format handed to the proxy and the
			// response media type.
			string resultData = MutableProxy.SaveOrUpdate(Request.RequestUri, instance, format, operationContext, out isNew, out uri);
			var response = CreateResponseMessage(resultData, GetMediaType(format), null, isNew, false);
			response.Headers.Location = uri;
			return response;
		}

		#endregion

		#region Implementation of IMutableBaseController

		/// <summary>
		/// Post a new instance with the specified warning mode.
		/// </summary>
		/// <param name="warningsAsErrors">if set to <c>true</c> [warnings as errors].</param>
		/// <returns></returns>
		[HttpPost]
		public async virtual Task<HttpResponseMessage> Post(bool warningsAsErrors = false)
		{
			// The body is read in full as a string before the proxy is called. An empty body is
			// passed on as an empty string.
			string instance = await Request.Content.ReadAsStringAsync();
			return SaveOrUpdate(instance, new OperationContext() { HttpMethod = "POST" });
		}

		/// <summary>
		/// Put a new instance with the specified warning mode.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="warningsAsErrors">if set to <c>true</c> [warnings as errors].</param>
		/// <returns></returns>
		[HttpPut]
		public async virtual Task<HttpResponseMessage> Put(string id, bool warningsAsErrors = false)
		{
			string instance = await Request.Content.ReadAsStringAsync();
			return SaveOrUpdate(instance, new OperationContext() { HttpMethod = "PUT" });
		}

		/// <summary>
		/// Deletes the specified instance.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="warningsAsErrors">if set to <c>true</c> [warnings as errors].</param>
		/// <returns></returns>
		[HttpDelete]
		public virtual Task<HttpResponseMessage> Delete(string id, bool warningsAsErrors = false)
		{
			// Runs on a thread-pool task, so an exception from the proxy faults the returned task
			// rather than throwing synchronously.
			var action = Task<HttpResponseMessage>.Factory.StartNew(
				() =>
				{
					MutableProxy.Delete(id);

					// A successful delete always returns 200 with no body.
					return new HttpResponseMessage(HttpStatusCode.OK);
				});
			return action;
		}

		#endregion
	}
}
