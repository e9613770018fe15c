// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the packages are not served by this NuGet mirror.
using System.Globalization;
using Microsoft.Data.OData;

namespace System.Web.Http.OData.Query
{
    /// <summary>
    /// The $skip query option.
    /// </summary>
    public class SkipQueryOption
    {
        public SkipQueryOption(string rawValue)
        {
            if (rawValue == null)
            {
                throw new ArgumentNullException("rawValue");
            }

            RawValue = rawValue;
        }

        public string RawValue { get; private set; }

        /// <summary>
        /// The number given; an <see cref="ODataException"/> when the raw value is not one.
        /// </summary>
        public int Value
        {
            get
            {
                int value;
                if (!int.TryParse(RawValue.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
                {
                    throw new ODataException(string.Format("Invalid value '{0}' for $skip: an integer is expected.", RawValue));
                }

                return value;
            }
        }
    }
}
