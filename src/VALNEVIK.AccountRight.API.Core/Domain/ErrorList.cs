/*
 * A data contract wrapper that serialises a set of errors as one list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    [DataContract]
    public class ErrorList
    {
        public ErrorList(IEnumerable<Error> errors)
        {
            // Copies the sequence at construction, so later changes to the source are not seen.
            Errors = errors.ToList();
        }

        [DataMember]
        public List<Error> Errors { get; private set; }
    }
}
