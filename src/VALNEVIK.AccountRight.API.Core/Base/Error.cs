/*
 * One error as a data contract; the Order values fix the serialized sequence Name, Message,
 * AdditionalDetails, ErrorCode, Severity.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    [Serializable]
    [DataContract]
    public class Error
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public string Message { get; set; }

        [DataMember(Order = 3)]
        public string AdditionalDetails { get; set; }

        [DataMember(Order = 4)]
        public int ErrorCode { get; set; }

        [DataMember(Order = 5)]
        public Severity Severity { get; set; }

        /// <summary>
        /// Always sets Severity.Error and turns a null additionalDetails into "", so the field is
        /// never null when built here.
        /// </summary>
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
