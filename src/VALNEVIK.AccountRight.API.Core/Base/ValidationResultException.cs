using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// Thrown while reading a request body (e.g. by a converter) when a value is invalid; the model state keeps it
    /// and the validation turns <see cref="ValidationResult"/> into the error of the field.
    /// </summary>
    [Serializable]
    public class ValidationResultException : Exception
    {
        private const string ValidationResultKey = "ValidationResult";

        protected ValidationResultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ValidationResult = (Error)info.GetValue(ValidationResultKey, typeof(Error));
        }

        public Error ValidationResult { get; private set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(ValidationResultKey, ValidationResult, typeof(Error));
        }
    }
}
