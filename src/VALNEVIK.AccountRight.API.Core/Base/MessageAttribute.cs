using System;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// The message (and severity) of a <see cref="ValidationErrorCodes"/> member.
    /// The message may hold {0}, replaced by the name of the member in error.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MessageAttribute : Attribute
    {
        public MessageAttribute(string value)
        {
            Value = value;
            Severity = Severity.Error;
        }

        public string Value { get; private set; }

        public Severity Severity { get; set; }
    }
}
