/*
 * Converts entities to and from JSON and XML text, and renders them as HTML. The XML and HTML
 * paths serialize into a memory stream, rewind it, and read it back as a string.
 */
using System.IO;
using System.Xml;
using VALNEVIK.AccountRight.API.Core.Formatters;
using VALNEVIK.AccountRight.API.Core.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Extensions
{
    public static class SerializationExtensions
    {
        public static string ToJson<T>(this T entity)
        {
            var jsonSerializer = new JsonSerializer();
            // Enums are written as their names rather than as numbers.
            jsonSerializer.Converters.Add(new StringEnumConverter());
            // The indentation affects only how the output looks, not how it is read back.
            jsonSerializer.Formatting = Newtonsoft.Json.Formatting.Indented;
            using (var sw = new StringWriter())
            {
                jsonSerializer.Serialize(sw, entity);
                return sw.ToString();
            }
        }

        public static T FromJson<T>(this string data)
        {
            // Reading uses a different enum converter from the one used for writing, so enum
            // handling on input is set by ValidatingStringEnumConverter.
            return new JsonSerializer { Converters = { new ValidatingStringEnumConverter() } }.Deserialize<T>(new JsonTextReader(new StringReader(data)));
        }

        public static string ToXml<T>(this T entity)
        {
            using (var memoryStream = new MemoryStream())
            {
                // The serializer is built for the static type T, not for the runtime type of the
                // entity.
                var dataContractSerializer = new DataContractSerializer(typeof(T));
                dataContractSerializer.WriteObject(memoryStream, entity);

                // The stream must be rewound before reading, or ReadToEnd would start at the end
                // and return an empty string.
                memoryStream.Seek(0, SeekOrigin.Begin);

                using (var reader = new StreamReader(memoryStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static T FromXml<T>(this string data)
        {
            var dataContractSerializer = new DataContractSerializer(typeof(T));
            // The result is cast to T, so XML describing another type fails here.
            return (T)dataContractSerializer.ReadObject((new XmlTextReader(new StringReader(data))));
        }

        public static string ToHtml<T>(this T entity)
        {
            using (var memoryStream = new MemoryStream())
            {
                // The HTML is written into the stream, which is then rewound and read as text in
                // the same way as the XML.
                HtmlExtensions.ToHtml(entity, memoryStream);

                memoryStream.Seek(0, SeekOrigin.Begin);

                using (var reader = new StreamReader(memoryStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
