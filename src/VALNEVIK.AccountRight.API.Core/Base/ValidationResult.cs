/*
 * Wraps one Error; the code constructor takes ErrorCode and Name from the enum and, unless a
 * message is given, uses additionalDetails as the {0} argument of the code's text as well as the
 * details.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class ValidationResult
    {
        public ValidationResult(Error error)
        {
            Error = error;
        }

        public ValidationResult(ValidationErrorCodes code, string additionalDetails, Severity severity = Severity.Error, string message = null)
            : this(new Error
            {
                ErrorCode = (int)code,
                Name = code.ToString(),
                Message = message ?? code.ToMessage(additionalDetails),
                AdditionalDetails = additionalDetails ?? string.Empty,
                Severity = severity
            })
        {
        }

        public Error Error { get; private set; }
    }
}
