/*
 * Gives an enum field a text and a severity; Severity is Error unless it is set by name where the
 * attribute is applied.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Base
{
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
