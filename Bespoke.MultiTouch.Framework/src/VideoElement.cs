/*
 * Holds video capture settings (device number, frame rate, width and height) read from the integer
 * attributes of an XML node. Save writes them back as a "video" element with the same attribute
 * names, so its output can be read again by the constructor.
 */
using System.Xml;
using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework
{
    public class VideoElement
    {
        public const string ELEMENT_NAME = "video";
        private const string VIDEO_DEVICE_ATTRIBUTE = "device";
        private const string FRAME_RATE_ATTRIBUTE = "frameRate";
        private const string WIDTH_ATTRIBUTE = "width";
        private const string HEIGHT_ATTRIBUTE = "height";

        private int mDevice;
        private int mFrameRate;
        private int mWidth;
        private int mHeight;

        public int Device { get { return mDevice; } set { mDevice = value; } }

        public int FrameRate { get { return mFrameRate; } set { mFrameRate = value; } }

        public int Width { get { return mWidth; } set { mWidth = value; } }

        public int Height { get { return mHeight; } set { mHeight = value; } }

        /// <summary>
        /// Parsing happens at construction. If any attribute cannot be read, the constructor
        /// throws.
        /// </summary>
        public VideoElement(XmlNode configNode)
        {
            ParseConfig(configNode);
        }

        public void Clear()
        {
            // Zero is used for every field as the reset value.
            mDevice = 0;
            mFrameRate = 0;
            mWidth = 0;
            mHeight = 0;
        }

        /// <summary>
        /// Only the element and its four attributes are written, and the caller owns the writer and
        /// any enclosing elements.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_NAME);

            writer.WriteAttributeString(VIDEO_DEVICE_ATTRIBUTE, mDevice.ToString());
            writer.WriteAttributeString(FRAME_RATE_ATTRIBUTE, mFrameRate.ToString());
            writer.WriteAttributeString(WIDTH_ATTRIBUTE, mWidth.ToString());
            writer.WriteAttributeString(HEIGHT_ATTRIBUTE, mHeight.ToString());

            writer.WriteEndElement();
        }

        private void ParseConfig(XmlNode configNode)
        {
            // Attributes are read in order: device, frame rate, width, height. A failure partway
            // through leaves earlier fields set until Clear runs.
            try
            {
                mDevice = XmlHelper.GetAttribute<int>(configNode, VIDEO_DEVICE_ATTRIBUTE);
                mFrameRate = XmlHelper.GetAttribute<int>(configNode, FRAME_RATE_ATTRIBUTE);
                mWidth = XmlHelper.GetAttribute<int>(configNode, WIDTH_ATTRIBUTE);
                mHeight = XmlHelper.GetAttribute<int>(configNode, HEIGHT_ATTRIBUTE);
            }
            catch
            {
                // Every field is reset to zero, and the original exception is rethrown unchanged
                // with its stack trace.
                Clear();
                throw;
            }
        }
    }
}
