#region Usings

using System;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
	/// <summary>
	/// Read-only controller that forwards work to a proxy obtained through the domain manager and
	/// unwrapped across the domain boundary.
	/// </summary>
	public abstract class ReadableBaseController<TEntity, TProxy> : BaseController, ISerializable, IReadableBaseController
		where TEntity : class, IEntity<string>, IUriEntity
		where TProxy : class, IReadableControllerProxy
	{
		private readonly IApiConfiguration _configuration;
		private bool _disposed;

		/// <summary>
		/// Gets the proxy.
		/// </summary>
		/// <value>
		/// The proxy.
		/// </value>
		protected IReadableControllerProxy ReadableProxy { get; private set; }

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="ReadableBaseController{TEntity,TProxy}"/> class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		/// <remarks>Not used because we can't deserialize into an AD.</remarks>
		[ExcludeFromCoverage("Null Implementation")]
		protected ReadableBaseController(SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// Gets the object data.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		/// <remarks>Not used because we can't deserialize into an AD.</remarks>
		[ExcludeFromCoverage("Null Implementation")]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ReadableBaseController{TEntity,TProxy}"/> class.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="huxleyDomainManager">The huxley domain manager.</param>
		protected ReadableBaseController(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager)
		{
			_configuration = configuration;
			// One proxy per controller instance, released in Dispose.
			ReadableProxy = (IReadableControllerProxy)huxleyDomainManager.ControllerProxyAndUnwrap<TProxy, TEntity>(requestContext);
		}

		#region Abstract Methods

		/// <summary>
		/// Gets the specified instance.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[HttpGet]
		public virtual Task<HttpResponseMessage> Get([FromUri] string id)
		{
			// Format is resolved on the calling thread, before the work is queued.
			var requestedFormat = RequestedEntityFormat();
			return Task.Factory.StartNew(() =>
			{
				string data = ReadableProxy.Get(Request.RequestUri, id, requestedFormat);
				return CreateResponseMessage(data, GetMediaType(requestedFormat));
			});
		}

		/// <summary>
		/// The page size to be applied when no page size is specified in the
		/// request uri and the associated resource supports OData.
		/// </summary>
		protected virtual int DefaultPageSize
		{
			// With no override, ApplyPaging adds $top=2147483647 when the request has none, so
			// such requests are effectively unpaged.
			get { return Int32.MaxValue; }
		}

		/// <summary>
		/// The maximum page size to be applied when a page size is specified in the
		/// request uri an the resource supports OData.
		/// </summary>
		protected virtual int MaxPageSize
		{
			// With no override, no requested $top is ever lowered.
			get { return Int32.MaxValue; }
		}

		#endregion

		#region Implementation of IReadableController

		/// <summary>
		/// Gets all instances.
		/// </summary>
		/// <returns></returns>
		public virtual Task<HttpResponseMessage> Get()
		{
			var requestedFormat = RequestedEntityFormat();
			return Task.Factory.StartNew(() =>
         {
             // Paging is applied to the request URI before the proxy reads it, so the proxy sees
             // the final $top.
             Request.ApplyPaging(DefaultPageSize, MaxPageSize);
             string data = ReadableProxy.GetRange(Request.RequestUri, requestedFormat);
             return CreateResponseMessage(data, GetMediaType(requestedFormat));
         });

		}

		#endregion

		#region Overrides of ApiController

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// The finaliser path returns without marking the instance disposed. Only an explicit
			// dispose releases the proxy, and only once.
			if (!disposing)
			{
				return;
			}
			_disposed = true;
			ReadableProxy?.Dispose();
		}

		#endregion
	}
}
