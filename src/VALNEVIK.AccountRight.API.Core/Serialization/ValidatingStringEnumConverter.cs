/*
 * Reads enum values as StringEnumConverter does, then rejects any result that is not a declared
 * member of the enum with a JsonSerializationException that names the reader's path; for example,
 * 7 given for an enum whose members are 0 to 2 fails here.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VALNEVIK.AccountRight.API.Core.Serialization
{
    public class ValidatingStringEnumConverter : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // the base converter already refuses unknown names; numbers and numeric strings are checked here
            var value = base.ReadJson(reader, objectType, existingValue, serializer);
            if (value == null)
            {
                return null;
            }

            // Unwraps a nullable enum so that Enum.IsDefined gets the enum type itself.
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            if (!Enum.IsDefined(enumType, value))
            {
                throw new JsonSerializationException(string.Format("Error converting value {0} to type '{1}'. Path '{2}'.", value, enumType.Name, reader.Path));
            }

            return value;
        }
    }
}
