/*
 * Signals a malformed authorisation policy document while it is being loaded.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Auth
{
	public class AuthorisationPolicyParseException : Exception
    {
        public AuthorisationPolicyParseException(string message) : base(message)
        { }
    }
}
