/*
 * Converts workflow data to strings and back in two formats: XML written by XmlSerializer, and
 * BinaryFormatter bytes carried as Base64 text. Each generic deserializer only casts what its
 * non-generic twin returns, so a wrong T parses the whole input first and then fails with
 * InvalidCastException. The XML reader needs the target type from the caller, while the binary
 * reader takes the type from the stream itself.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Turns typed workflow data into its native text and back: XML (XmlSerializer) or binary serialization as Base64 text.
    /// </summary>
    internal static class WorkflowDataSerializer
    {
        internal static string SerializeToXmlString<T>(T data)
        {
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                // The serializer is built for the declared T, not the runtime type of data, so a
                // derived instance throws unless T allows it.
                new XmlSerializer(typeof(T)).Serialize(writer, data);
                return writer.ToString();
            }
        }

        internal static T DeserializeFromXmlString<T>(string data)
        {
            return (T)DeserializeFromXmlString(data, typeof(T));
        }

        internal static object DeserializeFromXmlString(string data, Type dataType)
        {
            using (StringReader reader = new StringReader(data))
            {
                return new XmlSerializer(dataType).Deserialize(reader);
            }
        }

        internal static string SerializeToBase64String<T>(T data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, data);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        internal static T DeserializeFromBase64String<T>(string data)
        {
            return (T)DeserializeFromBase64String(data);
        }

        internal static object DeserializeFromBase64String(string data)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(data)))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
