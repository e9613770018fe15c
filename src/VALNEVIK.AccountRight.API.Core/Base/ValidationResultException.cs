/*
 * Holds one Error as ValidationResult and keeps it across serialization: GetObjectData writes it
 * under the key "ValidationResult" and the protected constructor reads it back, so both must
 * agree.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    public class ValidationResultException : Exception
    {
        protected ValidationResultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ValidationResult = (Error)info.GetValue("ValidationResult", typeof(Error));
        }

        public Error ValidationResult { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ValidationResult", ValidationResult, typeof(Error));
        }
    }
}
