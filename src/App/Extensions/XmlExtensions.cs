/*
 * Deserializes an XML string into T with XmlSerializer; malformed XML or an unexpected root throws
 * InvalidOperationException.
 */
using System.IO;
using System.Xml.Serialization;

namespace App.Extensions
{
    public static class XmlExtensions
    {
        public static T FromXml<T>(this string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
