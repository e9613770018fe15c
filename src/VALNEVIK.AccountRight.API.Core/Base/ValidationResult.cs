using System;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// One failed validation, carried by a <see cref="ValidationException"/>.
    /// </summary>
    [Serializable]
    public class ValidationResult
    {
        public ValidationResult(Error error)
        {
            Error = error;
        }

        /// <summary>
        /// A failed validation of the given code.
        /// </summary>
        /// <param name="code">The code of the error.</param>
        /// <param name="additionalDetails">Further details, e.g. the field or the value in error.</param>
        /// <param name="severity">The severity of the error.</param>
        /// <param name="message">The message; the code's message when null.</param>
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
