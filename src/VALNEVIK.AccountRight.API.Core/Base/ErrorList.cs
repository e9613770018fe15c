/*
 * Holds errors for serialization; ToList copies the sequence once, so later changes to the source
 * do not show, and a null source throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [DataContract]
    public class ErrorList
    {
        public const string WebApiExceptionHttpHeaderName = "x-valnevik-webapiexception";

        public ErrorList(IEnumerable<Error> errors)
        {
            Errors = errors.ToList();
        }

        [DataMember]
        public List<Error> Errors { get; private set; }
    }
}
