using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// Wraps an unexpected exception raised inside a version AppDomain. Only the type name and the text of the
    /// original exception are kept, so that it crosses into the main AppDomain even when the original exception's
    /// type lives in an assembly that only the version AppDomain can load.
    /// </summary>
    [Serializable]
    public class AccountRightApiUnexpectedExceptionException : AccountRightApiBaseException
    {
        private const string UnexpectedExceptionTypeKey = "UnexpectedExceptionType";
        private const string UnexpectedExceptionToStringKey = "UnexpectedExceptionToString";

        public AccountRightApiUnexpectedExceptionException(Exception inner)
            : base(inner.Message)
        {
            UnexpectedExceptionType = inner.GetType().FullName;
            UnexpectedExceptionToString = inner.ToString();
        }

        protected AccountRightApiUnexpectedExceptionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            UnexpectedExceptionType = info.GetString(UnexpectedExceptionTypeKey);
            UnexpectedExceptionToString = info.GetString(UnexpectedExceptionToStringKey);
        }

        /// <summary>
        /// The full name of the type of the original exception.
        /// </summary>
        public string UnexpectedExceptionType { get; private set; }

        /// <summary>
        /// The ToString() of the original exception (type, message, stack trace and inner exceptions).
        /// </summary>
        public string UnexpectedExceptionToString { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(UnexpectedExceptionTypeKey, UnexpectedExceptionType);
            info.AddValue(UnexpectedExceptionToStringKey, UnexpectedExceptionToString);
        }

        public override string ToString()
        {
            return base.ToString() + Environment.NewLine + "Unexpected exception: " + UnexpectedExceptionToString;
        }
    }
}
