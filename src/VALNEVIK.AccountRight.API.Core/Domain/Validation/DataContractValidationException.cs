/*
 * Reports failed DataAnnotations checks on a data contract, keeping the results across
 * serialisation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Domain.Validation
{
    [Serializable]
    public class DataContractValidationException : Exception
    {
        protected DataContractValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // DataAnnotations results are not serialisable: they travel as their messages and member names.
            var errorMessages = (string[])info.GetValue("ErrorMessages", typeof(string[]));
            // Element i of this jagged array holds the member names for message i. Both arrays are
            // written from the same result list, so their lengths match.
            var memberNames = (string[][])info.GetValue("MemberNames", typeof(string[][]));

            // Rebuilds one ValidationResult for each message, pairing it by index with its member
            // names.
            ValidationResults = errorMessages
                .Select((message, i) => new ValidationResult(message, memberNames[i]))
                .ToList();
        }

        public DataContractValidationException(IEnumerable<ValidationResult> validationResults)
            : base("The data contract validation failed.")
        {
            // Copied to a list so the result set stays fixed, and GetObjectData enumerates the
            // same items twice.
            ValidationResults = validationResults.ToList();
        }

        public IEnumerable<ValidationResult> ValidationResults { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored as two parallel arrays that the protected constructor rezips by index.
            info.AddValue("ErrorMessages", ValidationResults.Select(r => r.ErrorMessage).ToArray(), typeof(string[]));
            info.AddValue("MemberNames", ValidationResults.Select(r => r.MemberNames.ToArray()).ToArray(), typeof(string[][]));
        }
    }
}
