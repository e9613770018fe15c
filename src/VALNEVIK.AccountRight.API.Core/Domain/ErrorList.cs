using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    /// <summary>
    /// The errors of a rejected request, returned as the response body.
    /// </summary>
    [DataContract]
    public class ErrorList
    {
        public ErrorList(IEnumerable<Error> errors)
        {
            Errors = errors.ToList();
        }

        [DataMember]
        public List<Error> Errors { get; private set; }
    }
}
