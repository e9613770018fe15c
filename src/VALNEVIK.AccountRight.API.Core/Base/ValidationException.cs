/*
 * Collects ValidationResults and builds its message from their error texts; GetObjectData and the
 * protected constructor write and read them as a ValidationResult array under the key
 * "ValidationResults", so both must keep that key and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class ValidationException : Exception
    {
        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ValidationResults = (ValidationResult[])info.GetValue("ValidationResults", typeof(ValidationResult[]));
        }

        /// <summary>
        /// validationResults is enumerated twice, first for the message and then for the array, so
        /// a lazy sequence must give the same items both times.
        /// </summary>
        public ValidationException(IEnumerable<ValidationResult> validationResults)
            : base(CreateMessage(validationResults))
        {
            ValidationResults = validationResults.ToArray();
        }

        public IEnumerable<ValidationResult> ValidationResults { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ValidationResults", ValidationResults.ToArray(), typeof(ValidationResult[]));
        }

        private static string CreateMessage(IEnumerable<ValidationResult> validationResults)
        {
            // Example: texts "A", "" and "B" give "Validation failed: A; B".
            var messages = validationResults.Select(result => result.Error.Message).Where(message => !string.IsNullOrEmpty(message));
            return "Validation failed: " + string.Join("; ", messages);
        }
    }
}
