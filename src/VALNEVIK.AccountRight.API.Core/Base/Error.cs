using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// One error of an error response (see <see cref="ErrorList"/>).
    /// </summary>
    [Serializable]
    [DataContract]
    public class Error
    {
        /// <summary>
        /// The name of the error, usually the name of its <see cref="ValidationErrorCodes"/> member.
        /// </summary>
        [DataMember(Order = 1)]
        public string Name { get; set; }

        /// <summary>
        /// What went wrong, for the API consumer.
        /// </summary>
        [DataMember(Order = 2)]
        public string Message { get; set; }

        /// <summary>
        /// Further details, e.g. the path of the field in error.
        /// </summary>
        [DataMember(Order = 3)]
        public string AdditionalDetails { get; set; }

        /// <summary>
        /// The numeric code of the error, usually a <see cref="ValidationErrorCodes"/> value; 0 when it has none.
        /// </summary>
        [DataMember(Order = 4)]
        public int ErrorCode { get; set; }

        [DataMember(Order = 5)]
        public Severity Severity { get; set; }

        public static Error CreateError(int errorCode, string name, string message, string additionalDetails = null)
        {
            return new Error
            {
                ErrorCode = errorCode,
                Name = name,
                Message = message,
                AdditionalDetails = additionalDetails ?? string.Empty,
                Severity = Severity.Error
            };
        }
    }
}
