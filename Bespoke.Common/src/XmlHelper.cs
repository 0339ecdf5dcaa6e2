/*
 * Reads typed attribute values from XML nodes and writes values back as attribute text. Values
 * are converted through the type's TypeConverter with the invariant culture (enums by name,
 * ignoring case; IP addresses by IPAddress.Parse), so a file written with ToString reads back
 * on any machine. Types of other libraries, such as the XNA vectors and colours, are read and
 * written through the TypeConverter that library or its caller registers for them.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Xml;

namespace Bespoke.Common
{
    /// <summary>
    /// Helper methods for XML attribute values.
    /// </summary>
    public static class XmlHelper
    {
        #region GetAttribute

        /// <summary>
        /// Gets the value of a required attribute.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="node">The node holding the attribute.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <returns>The parsed value.</returns>
        /// <exception cref="XmlException">The attribute is missing.</exception>
        /// <exception cref="FormatException">The value cannot be parsed.</exception>
        public static T GetAttribute<T>(this XmlNode node, string attributeName)
        {
            return GetAttribute<T>(node, attributeName, true, default(T));
        }

        /// <summary>
        /// Gets the value of an attribute, or the default value when an attribute that is not
        /// required is missing.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="node">The node holding the attribute.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="required">Whether a missing attribute is an error.</param>
        /// <param name="defaultValue">The value returned for a missing attribute that is not required.</param>
        /// <returns>The parsed value, or defaultValue.</returns>
        /// <exception cref="XmlException">A required attribute is missing.</exception>
        /// <exception cref="FormatException">The value cannot be parsed.</exception>
        public static T GetAttribute<T>(this XmlNode node, string attributeName, bool required, T defaultValue)
        {
            Assert.ParamIsNotNull("node", node);
            Assert.ParamIsNotNull("attributeName", attributeName);

            XmlAttribute attribute = (node.Attributes != null ? node.Attributes[attributeName] : null);
            if (attribute == null)
            {
                if (required)
                {
                    throw new XmlException(string.Format("Missing attribute '{0}' on element '{1}'.", attributeName, node.Name));
                }

                return defaultValue;
            }

            try
            {
                return (T)Parse(typeof(T), attribute.Value);
            }
            catch (Exception ex)
            {
                throw new FormatException(string.Format("Attribute '{0}' on element '{1}' is not a valid {2}: '{3}'.",
                    attributeName, node.Name, typeof(T).Name, attribute.Value), ex);
            }
        }

        private static object Parse(Type type, string value)
        {
            if (type == typeof(string))
            {
                return value;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, value, true);
            }

            if (type == typeof(IPAddress))
            {
                return IPAddress.Parse(value);
            }

            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }

        #endregion

        #region ToString

        /// <summary>
        /// Gets the attribute text of a value, as GetAttribute reads it back.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">The value.</param>
        /// <returns>The value as invariant text.</returns>
        public static string ToString<T>(T value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value is string || value is Enum || value is IPAddress)
            {
                return value.ToString();
            }

            return TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);
        }

        #endregion
    }
}
