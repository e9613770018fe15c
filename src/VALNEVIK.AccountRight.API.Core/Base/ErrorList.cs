using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// The body of an error response.
    /// </summary>
    [DataContract]
    public class ErrorList
    {
        /// <summary>
        /// The header added to the responses that carry an error list.
        /// </summary>
        public const string WebApiExceptionHttpHeaderName = "x-valnevik-webapiexception";

        public ErrorList(IEnumerable<Error> errors)
        {
            Errors = errors.ToList();
        }

        [DataMember]
        public List<Error> Errors { get; private set; }
    }
}
