/*
 * Carries one fixed message saying the company file's AccountRight version is not installed on
 * this server; the protected constructor supports deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class AccountRightNotInstalledException : AccountRightApiBaseException
    {
        protected AccountRightNotInstalledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public AccountRightNotInstalledException()
            : base("The version of AccountRight required by this company file is not installed on this server.")
        {
        }
    }
}
