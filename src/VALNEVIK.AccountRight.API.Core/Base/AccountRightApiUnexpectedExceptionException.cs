/*
 * Wraps any exception by copying its message, full type name and ToString text into strings; the
 * original is not kept as InnerException, so only these strings survive serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class AccountRightApiUnexpectedExceptionException : AccountRightApiBaseException
    {
        protected AccountRightApiUnexpectedExceptionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the keys that GetObjectData writes; both sides must keep the same names.
            UnexpectedExceptionType = info.GetString("UnexpectedExceptionType");
            UnexpectedExceptionToString = info.GetString("UnexpectedExceptionToString");
        }

        /// <summary>
        /// inner must not be null, since inner.Message is read first.
        /// </summary>
        public AccountRightApiUnexpectedExceptionException(Exception inner)
            : base(inner.Message)
        {
            // FullName, e.g. "System.InvalidOperationException".
            UnexpectedExceptionType = inner.GetType().FullName;
            UnexpectedExceptionToString = inner.ToString();
        }

        public string UnexpectedExceptionType { get; private set; }

        public string UnexpectedExceptionToString { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("UnexpectedExceptionType", UnexpectedExceptionType);
            info.AddValue("UnexpectedExceptionToString", UnexpectedExceptionToString);
        }

        public override string ToString()
        {
            // Appends the wrapped exception's full text on a new line after "Unexpected exception:
            // ".
            return base.ToString() + Environment.NewLine + "Unexpected exception: " + UnexpectedExceptionToString;
        }
    }
}
