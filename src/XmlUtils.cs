/*
 * Reads XML text into an object of the given class with XmlSerializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace AKT3.Classes.Xml
{
    public static class XmlUtils
    {
        /// <summary>
        /// Null when the text is no such document.
        /// </summary>
        public static T Deserialize<T>(string text) where T : class
        {
            try
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(text));
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer reports malformed XML as this exception, while other exceptions,
                // such as from null text, still propagate.
                return null;
            }
        }
    }
}
