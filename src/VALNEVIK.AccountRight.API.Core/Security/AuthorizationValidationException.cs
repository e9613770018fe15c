/*
 * A ValidationException subtype that BasicAuthenticationProvider throws for a malformed
 * Authorization header, passing its results unchanged to the base class.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    [Serializable]
    public class AuthorizationValidationException : ValidationException
    {
        public AuthorizationValidationException(IEnumerable<ValidationResult> validationResults) : base(validationResults)
        {
        }
    }
}
