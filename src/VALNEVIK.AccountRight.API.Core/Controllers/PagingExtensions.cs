#region Usings

using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Text;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers
{
	public static class PagingExtensions
	{
		/// <summary>
		/// Returns the next page link url for a well-formed Url.
		/// </summary>
		/// <param name="request"> The value of Request.RequestUri</param>
		/// <param name="skipValue">The value used for $skip</param>
		/// <param name="topValue">The value used for $top</param>
		/// <param name="resultLimit">Result limit used by the caller to gracefully host error processing.</param>
		/// <returns>Either null or a url value representing the next page link. All other query parameters are unchanged.</returns>
		private static Uri GetNextPageLink(this HttpRequestMessage request, long skipValue, long topValue, long resultLimit)
		{
			//Check that we should attempt to generate a new page link
			if ((topValue + skipValue) >= resultLimit)
			{
				// No link once this page reaches the limit. Example: limit 100, $skip=40 and
				// $top=20 give 60, so the next link has $skip=60; $skip=80 gives 100 and returns
				// null.
				return null;
			}

			var builder = new StringBuilder();

			// $top and $skip are written first; all other pairs follow, re-escaped.
			builder.AppendFormat("$top={0}", topValue);

			//Generate the next page link which is usually equal to $top + $skip
			long nextPageSkip = skipValue + topValue;
			builder.Append("&");
			builder.AppendFormat("$skip={0}", nextPageSkip);

			//Rebuild the query string
			foreach (var item in request.GetQueryNameValuePairs())
			{
				switch (item.Key)
				{
					//Ignore top & skip since they have been processed
					case "$top":
					case "$skip":
						break;
					default:
						builder.Append("&");
						// Escaping turns "$" into "%24"; it is put back so OData options like
						// $filter keep their names.
						builder.Append(Uri.EscapeDataString(item.Key).Replace("%24", "$"));
						builder.Append("=");
						builder.Append(Uri.EscapeDataString(item.Value));
						break;
				}
			}

			var nextPageQuery = builder.ToString();
			var nextUri = new UriBuilder(request.RequestUri) { Query = nextPageQuery };

			return nextUri.Uri;
		}

		/// <summary>
		/// Returns the next page link url for a well-formed Url.
		/// </summary>
		/// <param name="request"> The value of Request.RequestUri</param>
		/// <param name="resultLimit">Result limit used by the caller to gracefully host error processing.</param>
		/// <returns>Either null or a url value representing the next page link. All other query parameters are unchanged.</returns>
		public static Uri GetNextPageLink(this HttpRequestMessage request, long resultLimit)
		{
			//1. request.RequestUri is fully qualified - no checking for null
			long topValue = 0;
			long skipValue = 0;

			//Default to $skip=0 if not present.
			NameValueCollection queryParameters = request.RequestUri.ParseQueryString();
			string top = queryParameters.Get("$top");
			string skip = queryParameters.Get("$skip");

			if (top == null)
			{
				// Without $top the page size is taken as the whole limit, so skip plus top reaches
				// the limit and no next link is produced.
				topValue = resultLimit;
			}
			else
			{
				// Unparseable values leave 0, and a missing $skip also parses as 0. A $top of 0 or
				// below, or a negative $skip, returns null below.
				long.TryParse(top, out topValue);
			}
			long.TryParse(skip, out skipValue);

			//Check that top & skip values are valid and other request criteria fall within range
			if ((topValue <= 0) || skipValue < 0)
			{
				return null;
			}

			return request.GetNextPageLink(skipValue, topValue, resultLimit);
		}
	}
}
