using System.Linq;
using System.Reflection;

namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// Reads the <see cref="MessageAttribute"/> of a <see cref="ValidationErrorCodes"/> member.
    /// </summary>
    public static class ValidationCodeExtension
    {
        /// <summary>
        /// The message of the code, {0} replaced by <paramref name="memberName"/>.
        /// A code without a message gives its name.
        /// </summary>
        public static string ToMessage(this ValidationErrorCodes code, string memberName)
        {
            var attribute = GetMessageAttribute(code);
            if (attribute == null)
            {
                return code.ToString();
            }

            return string.Format(attribute.Value, memberName);
        }

        /// <summary>
        /// The severity of the code; <see cref="Severity.Error"/> when its message gives none.
        /// </summary>
        public static Severity GetSeverity(this ValidationErrorCodes code)
        {
            var attribute = GetMessageAttribute(code);
            return attribute == null ? Severity.Error : attribute.Severity;
        }

        private static MessageAttribute GetMessageAttribute(ValidationErrorCodes code)
        {
            var field = typeof(ValidationErrorCodes).GetField(code.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : field.GetCustomAttribute<MessageAttribute>();
        }
    }
}
