#region Usings

using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers
{
	public static class ODataPagingExtensions
	{
		/// <summary>
		/// Determines if the Uri contains paging parameters    
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public static bool IsPagedRequest(this HttpRequestMessage request)
		{
			// True when either key is present, even with an empty value.
			var qParams = request.RequestUri.ParseQueryString();
			return qParams.AllKeys.Contains("$top") ||
				   qParams.AllKeys.Contains("$skip");
		}

		/// <summary>
		/// Example with default 20 and max 100: no $top adds $top=20, $top=500 becomes 100, and
		/// $top=50 or a non-numeric value is left alone.
		/// </summary>
		public static void ApplyPaging(this HttpRequestMessage request, int defaultPageSize, int maxPageSize)
		{
			var modifiedUri = new UriBuilder(request.RequestUri);
			var parameters = request.RequestUri.ParseQueryString();

			//Query is null in this case
			if (!parameters.AllKeys.Contains("$top"))
			{
				parameters.Add("$top", defaultPageSize.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				var values = parameters.GetValues("$top");
				if (values != null)
				{
					if (values.Length > 0)
					{
						int top;
						// Only the last $top value is checked, but Remove drops every value before
						// the cap is added.
						if (int.TryParse(values[(values.Length - 1)], out top) && top > maxPageSize)
						{
							parameters.Remove("$top");
							parameters.Add("$top",
								maxPageSize.ToString(CultureInfo.InvariantCulture));
						}
					}
				}
			}

			//If we need $top then we need to apply a sensible value to protect our system from a large payload!!
			modifiedUri.Query = parameters.ToString();
			request.RequestUri = modifiedUri.Uri;
		}
	}
}
