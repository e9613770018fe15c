/*
 * An exception for a request that lacks required values, carrying a generic error code and the
 * names of the missing parameters. It exposes itself as one validation result, and it writes its
 * two extra fields through custom serialisation so they survive remoting.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Domain.Exceptions
{
    [Serializable]
    public class BadRequestException : AccountRightApiBaseException, IValidationException
    {
        protected BadRequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back exactly the keys that GetObjectData writes; renaming either side loses
            // the value.
            ErrorCode = (GenericBadRequestErrorCode)info.GetInt32("ErrorCode");
            paramNames = (string[])info.GetValue("ParamNames", typeof(string[]));
        }

        /// <summary>
        /// The message uses the enum name. For example, errorCode 1 gives "Bad request:
        /// MissingValueForKey.", while an undefined code prints as its number.
        /// </summary>
        public BadRequestException(int errorCode)
            : base(string.Format("Bad request: {0}.", (GenericBadRequestErrorCode)errorCode))
        {
            ErrorCode = (GenericBadRequestErrorCode)errorCode;
        }

        public GenericBadRequestErrorCode ErrorCode { get; private set; }

        public string[] paramNames { get; set; }

        /// <summary>
        /// A new result is built on each read. With paramNames {"id", "name"} the message is "A
        /// value is required for id, name", and the same joined text is passed as the last
        /// argument. A null array joins to an empty string.
        /// </summary>
        public IEnumerable<IValidationResult> ValidationResults
        {
            get
            {
                var names = string.Join(", ", paramNames ?? new string[0]);
                var error = Error.CreateError((int)ErrorCode, ErrorCode.ToString(), string.Format("A value is required for {0}", names), names);
                return new IValidationResult[] { new BadRequestResult(error) };
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", (int)ErrorCode);
            info.AddValue("ParamNames", paramNames, typeof(string[]));
        }

        /// <summary>
        /// A minimal holder that lets the single built error be returned as an IValidationResult.
        /// </summary>
        private class BadRequestResult : IValidationResult
        {
            public BadRequestResult(Error error)
            {
                Error = error;
            }

            public Error Error { get; private set; }
        }
    }
}
