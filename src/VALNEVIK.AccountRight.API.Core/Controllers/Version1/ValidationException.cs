/*
 * Carries data-contract validation results out of version 1 controllers and keeps them across
 * serialization by storing only each result's Error. On deserialization the errors come back
 * wrapped in the minimal ValidationResult declared alongside. Any other data a result held is
 * therefore lost in the round trip.
 */
using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    using VALNEVIK.AccountRight.API.Core.Domain;
    using VALNEVIK.AccountRight.API.Core.Interfaces;

    [Serializable]
    [Obsolete("Only required for backward compatibility support of 2013.0")]
    public class ValidationException : Exception, IValidationException
    {
        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key and type must match what GetObjectData writes.
            var validationErrors = (IList<Error>)info.GetValue("ValidationErrors", typeof(IList<Error>));

            ValidationResults = validationErrors.Select(error => new Controllers.Version1.ValidationResult(error));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // ToList stores a concrete list rather than a deferred query, matching the
            // IList<Error> type the constructor reads back.
            var validationErrors = this.ValidationResults.Select(x => x.Error).ToList();

            info.AddValue("ValidationErrors", validationErrors, typeof(IList<Error>));
            base.GetObjectData(info, context);
        }

        public ValidationException(IEnumerable<IValidationResult> validationResults)
        {
            ValidationResults = validationResults;
        }

        public IEnumerable<VALNEVIK.AccountRight.API.Core.Domain.IValidationResult> ValidationResults { get; private set; }
    }
}

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    using System;
    using VALNEVIK.AccountRight.API.Core.Domain;

    [Obsolete("Only required for backward compatibility support of 2013.0")]
    public class ValidationResult : IValidationResult
    {
        /// <summary>
        /// Wraps a single Error so that it can stand as an IValidationResult.
        /// </summary>
        public ValidationResult(Error error)
        {
            Error = error;
        }

        public Error Error { get; private set; }
    }
}
