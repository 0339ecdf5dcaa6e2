using System;
using System.Drawing;
using System.Xml;

using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework
{
    /// <summary>
    /// Represents a configuration element for a point on the surface that should be filtered on input
    /// </summary>
    public class FilteredPointElement
    {
        // Element/attribute names
        public const String ELEMENT_NAME = "filteredPoint";
        private const String LOCATION_ATTRIBUTE = "location";

        // Element values
        private Point mLocation;

        /// <summary>
        /// Gets or sets the location in pixels of the point to be filtered.
        /// </summary>
        public Point Location
        {
            get { return mLocation; }
            set
            {
                mLocation = value;
            }
        }

        /// <summary>
        /// Initializes a new <see cref="FilteredPointElement"/> instance.
        /// </summary>
        /// <param name="configNode">The configuration node to parse for settings.</param>
        public FilteredPointElement(XmlNode configNode)
        {
            ParseConfig(configNode);
        }

        /// <summary>
        /// Initializes a new instance of FilteredPointElement that is a copy of the specified FilteredPointElement.
        /// </summary>
        /// <param name="other">The <see cref="FilteredPointElement"/> to copy.</param>
        public FilteredPointElement(FilteredPointElement other)
        {
            // Point is a struct, so this copy is independent of other.
            mLocation = other.Location;
        }

        /// <summary>
        /// Clears all of the config options.
        /// </summary>
        public void Clear()
        {
            mLocation = Point.Empty;
        }

        /// <summary>
        /// Saves the element and its sub-elements to the given <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to which the element and its sub-items will be saved</param>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_NAME);
            {
                // Written as "X, Y"; parsing relies on GetAttribute<Point> accepting this same
                // format.
                writer.WriteAttributeString(LOCATION_ATTRIBUTE, String.Format("{0}, {1}", mLocation.X, mLocation.Y));
            }
            writer.WriteEndElement();
        }

        private void ParseConfig(XmlNode configNode)
        {
            try
            {
                // No default is passed, so a missing or malformed location attribute ends in an
                // exception.
                mLocation = configNode.GetAttribute<Point>(LOCATION_ATTRIBUTE);
            }
            catch
            {
                // The location is reset to Point.Empty before rethrowing, so the element is not
                // left partly set.
                Clear();
                throw;
            }
        }
    }
}
