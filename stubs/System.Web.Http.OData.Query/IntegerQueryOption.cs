// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System.Globalization;
using Microsoft.Data.OData;

namespace System.Web.Http.OData.Query
{
    /// <summary>
    /// A query option whose value is an integer ($top, $skip).
    /// </summary>
    public abstract class IntegerQueryOption
    {
        private readonly string _name;

        protected IntegerQueryOption(string rawValue, string name)
        {
            // Only null is rejected; Web API OData also rejects an empty raw value.
            if (rawValue == null)
            {
                throw new ArgumentNullException("rawValue");
            }

            RawValue = rawValue;
            _name = name;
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
                    throw new ODataException(string.Format("Invalid value '{0}' for {1}: an integer is expected.", RawValue, _name));
                }

                return value;
            }
        }
    }
}
