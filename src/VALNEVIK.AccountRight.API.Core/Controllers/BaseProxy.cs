#region Usings

using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Extensions;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers
{
	/// <summary>
	/// Base for controller proxies; it derives from a MarshalByRefObject type so calls can cross
	/// into the application domain that hosts it.
	/// </summary>
	public abstract class BaseProxy : DisposableMarshalByRefObject
	{
		protected BaseProxy(IApiRequestContext requestContext)
		{
			RequestContext = requestContext;
		}

		protected IApiRequestContext RequestContext { get; private set; }

		/// <summary>
		/// Build an UrlHelper for any given request Uri in this Application Domain.
		/// </summary>
		/// <param name="requestUri"></param>
		/// <returns></returns>
		protected UrlHelper BuildUrlHelper(Uri requestUri)
		{
			var request = new HttpRequestMessage
			{
				RequestUri = requestUri,
				Method = HttpMethod.Get
			};

			//configure the HttpConfiguration for this app domain and api context.
			var httpConfiguration = new HttpConfiguration();
			// Routes come from a fresh configuration built for this request context, not from the
			// caller's.
			httpConfiguration.ConfigureRoutes(RequestContext);

			//force the routes to be resolved sooner
			IHttpRouteData routeData = httpConfiguration.Routes.GetRouteData(request);

			// UrlHelper resolves links from the route data and configuration stored on the
			// request, so both must be set before it is constructed. routeData is null when no
			// route matches.
			request.Properties[HttpPropertyKeys.HttpRouteDataKey] = routeData;
			request.Properties.Add(HttpPropertyKeys.HttpConfigurationKey, httpConfiguration);
			return new UrlHelper(request);
		}

		protected static string SerializeEntity<T>(T entity, EntityFormat entityFormat)
		{
			switch (entityFormat)
			{
				case EntityFormat.HTML:
					return entity.ToHtml();
				case EntityFormat.XML:
					return entity.ToXml();
				default:
					return entity.ToJson();
			}
		}

		/// <summary>
		/// HTML is not an input format and falls to JSON. Any parse failure surfaces as a
		/// ValidationException with InvalidFormat and the parser's message.
		/// </summary>
		protected static T DeserializeEntity<T>(string data, EntityFormat format)
		{
			try
			{
				switch (format)
				{
					case EntityFormat.XML:
						return data.FromXml<T>();
					default:
						return data.FromJson<T>();
				}
			}
			catch (Exception ex)
			{
				// Occurs when there is incorrect formatting of input
				throw new ValidationException(new[] { new ValidationResult(ValidationErrorCodes.InvalidFormat, ex.Message) });
			}
		}
	}
}
