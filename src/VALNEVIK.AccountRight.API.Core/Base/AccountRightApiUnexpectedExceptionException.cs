using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Base
{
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

        public string UnexpectedExceptionType { get; private set; }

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
