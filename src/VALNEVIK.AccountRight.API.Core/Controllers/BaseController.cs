/*
 * Shared helpers for Web API controllers: an optional claims check driven by an attribute,
 * choosing a format from the Accept or Content-Type header, mapping that format to a media type,
 * and building a 200 or 201 response. Derived controllers pick a format, pass it to GetMediaType,
 * then give the serialized text to CreateResponseMessage.
 */
#region Usings

using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Routing;
using VALNEVIK.AccountRight.API.Core.Extensions;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers
{
	public abstract class BaseController : ApiController
	{
		#region Abstract Methods

		protected virtual void Authorise(string action)
		{
			var auth = GetType().GetCustomAttribute<AuthoriseResourceAttribute>(true);
			// The attribute is looked up on the runtime subclass, inherited ones included; without
			// it no check runs.
			if (auth != null)
			{
				System.IdentityModel.Services.ClaimsPrincipalPermission.CheckAccess(auth.Resource, action);
			}
		}

		protected EntityFormat RequestedEntityFormat()
		{
			if (!Request.Headers.Accept.Any())
			{
				return EntityFormat.JSON;
			}

			var mediaTypes = new[] { "*/*", "application/json", "application/xml", "text/html" };
			var mediaType = Request.Headers.Accept.Select(m => m.MediaType.ToLowerInvariant())
				.FirstOrDefault(m => mediaTypes.Contains(m));

			var entityFormat = EntityFormat.JSON;

			switch (mediaType)
			{
				case "application/xml":
					entityFormat = EntityFormat.XML;
					break;
				case "text/html":
					entityFormat = EntityFormat.HTML;
					break;
			}
			return entityFormat;
		}

		protected static string GetMediaType(EntityFormat entityFormat)
		{
			string mediaType = "application/json";
			switch (entityFormat)
			{
				case EntityFormat.HTML:
					mediaType = "text/html";
					break;
				case EntityFormat.XML:
					mediaType = "application/xml";
					break;
			}
			return mediaType;
		}

		protected EntityFormat GetContentType()
		{
			// A missing Content-Type becomes an empty string, so only an exact "application/xml"
			// selects XML.
			var ct = Request.Content.Headers.ContentType.Maybe(c => c.MediaType, string.Empty);
			var format = EntityFormat.JSON;
			switch (ct)
			{
				case "application/xml":
					format = EntityFormat.XML;
					break;
			}
			return format;
		}

		protected static HttpResponseMessage CreateResponseMessage(string data = null, string mediaType = null,
			DateTime? lastModified = null, bool isNew = false, bool returnBody = true)
		{
			var response = new HttpResponseMessage(isNew ? HttpStatusCode.Created : HttpStatusCode.OK);
			if (!string.IsNullOrEmpty(data))
			{
				if (returnBody)
				{
					// The ETag is the quoted hash of the body text, set only when a body is
					// returned.
					response.Headers.ETag = new EntityTagHeaderValue(string.Format("\"{0}\"", data.GetHashCode().ToString(CultureInfo.CurrentCulture)));
					response.Content = new StringContent(data);
					response.Content.Headers.ContentType.MediaType = mediaType;
					if (lastModified.HasValue)
					{
						// The value is converted to local time and written in the "r" (RFC 1123)
						// format.
						response.Content.Headers.Add("Last-Modified", new DateTimeOffset(lastModified.Value.ToLocalTime()).ToString("r"));
					}
				}
			}
			return response;
		}

		#endregion
	}
}
