/*
 * Type converters for the XNA values that scene files hold as attribute text and that MonoGame
 * gives no string conversion for: Color ("R, G, B, A", or a named colour such as "White") and
 * Point ("X, Y"). Vector2 and Vector3 use MonoGame's own converters ("X, Y[, Z]"). Register runs
 * once when this assembly is first used, so XmlHelper finds the converters before a scene loads.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Registers the XNA type converters.
    /// </summary>
    internal static class XnaTypeConverters
    {
        /// <summary>
        /// Attaches the converters to the XNA types.
        /// </summary>
        [ModuleInitializer]
        internal static void Register()
        {
            TypeDescriptor.AddAttributes(typeof(Color), new TypeConverterAttribute(typeof(ColorTypeConverter)));
            TypeDescriptor.AddAttributes(typeof(Point), new TypeConverterAttribute(typeof(PointTypeConverter)));
        }

        /// <summary>
        /// Splits comma separated integers.
        /// </summary>
        internal static int[] ParseIntegers(string text, CultureInfo culture)
        {
            string[] parts = text.Split(',');
            int[] values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = int.Parse(parts[i].Trim(), NumberStyles.Integer, culture ?? CultureInfo.InvariantCulture);
            }
            return values;
        }
    }

    /// <summary>
    /// Converts a Color to and from "R, G, B, A" (the alpha may be left out) or a colour name.
    /// </summary>
    public class ColorTypeConverter : TypeConverter
    {
        /// <summary>
        /// Strings can be converted.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Parses "R, G, B[, A]" with components 0 to 255, or the name of one of Color's static
        /// colours.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            text = text.Trim();
            if (text.Length > 0 && char.IsLetter(text[0]))
            {
                PropertyInfo property = typeof(Color).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (property == null || property.PropertyType != typeof(Color))
                {
                    throw new FormatException("Unknown colour name: " + text);
                }
                return property.GetValue(null, null);
            }

            int[] components = XnaTypeConverters.ParseIntegers(text, CultureInfo.InvariantCulture);
            if (components.Length != 3 && components.Length != 4)
            {
                throw new FormatException("A colour needs 3 or 4 components: " + text);
            }
            return new Color(components[0], components[1], components[2], components.Length == 4 ? components[3] : 255);
        }

        /// <summary>
        /// Writes "R, G, B, A".
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Color)
            {
                Color color = (Color)value;
                return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", color.R, color.G, color.B, color.A);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Converts a Point to and from "X, Y".
    /// </summary>
    public class PointTypeConverter : TypeConverter
    {
        /// <summary>
        /// Strings can be converted.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Parses "X, Y".
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            int[] coordinates = XnaTypeConverters.ParseIntegers(text, CultureInfo.InvariantCulture);
            if (coordinates.Length != 2)
            {
                throw new FormatException("A point needs 2 coordinates: " + text);
            }
            return new Point(coordinates[0], coordinates[1]);
        }

        /// <summary>
        /// Writes "X, Y".
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Point)
            {
                Point point = (Point)value;
                return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", point.X, point.Y);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
