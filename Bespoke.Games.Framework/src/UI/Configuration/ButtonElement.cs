/*
 * Holds one UI button entry of a scene as it moves between its XML form (a "button" element with
 * name, image, pressedImage, clickSound, position, width, height and keyBinding) and a live
 * Button.
 */
using System.ComponentModel;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.UI.Configuration
{
    /// <summary>
    /// Represents the Xml element "button".
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ButtonElement
    {
        /// <summary>
        /// Element name, "button".
        /// </summary>
        public const string ELEMENT_NAME = "button";
        private const string NAME_ATTRIBUTE = "name";
        private const string IMAGE_ATTRIBUTE = "image";
        private const string PRESSED_IMAGE_ATTRIBUTE = "pressedImage";
        private const string CLICK_SOUND_ATTRIBUTE = "clickSound";
        private const string POSITION_ATTRIBUTE = "position";
        private const string WIDTH_ATTRIBUTE = "width";
        private const string HEIGHT_ATTRIBUTE = "height";
        private const string KEY_BINDING_ATTRIBUTE = "keyBinding";

        #region Fields

        private string mName;
        private string mImage;
        private string mPressedImage;
        private string mClickSound;
        private Point mPosition;
        private int mWidth;
        private int mHeight;
        private Keys mKeyBinding;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance from a button element; a malformed node throws.
        /// </summary>
        public ButtonElement(XmlNode configNode)
        {
            ParseConfig(configNode);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the element with all its attributes.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_NAME);
            writer.WriteAttributeString(NAME_ATTRIBUTE, mName);
            writer.WriteAttributeString(IMAGE_ATTRIBUTE, mImage);
            writer.WriteAttributeString(PRESSED_IMAGE_ATTRIBUTE, mPressedImage);
            writer.WriteAttributeString(CLICK_SOUND_ATTRIBUTE, mClickSound);
            writer.WriteAttributeString(POSITION_ATTRIBUTE, XmlHelper.ToString(mPosition));
            writer.WriteAttributeString(WIDTH_ATTRIBUTE, XmlHelper.ToString(mWidth));
            writer.WriteAttributeString(HEIGHT_ATTRIBUTE, XmlHelper.ToString(mHeight));
            writer.WriteAttributeString(KEY_BINDING_ATTRIBUTE, XmlHelper.ToString(mKeyBinding));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates the button on the UI manager.
        /// </summary>
        public Button ToButton(UIManager uiManager)
        {
            Button button = new Button(uiManager, mName, mImage, mWidth, mHeight, mPosition, mClickSound, mPressedImage);
            button.KeyBinding = mKeyBinding;
            return button;
        }

        #endregion

        /// <summary>
        /// Reads the attributes; pressed image, click sound and key binding may be left out.
        /// </summary>
        private void ParseConfig(XmlNode configNode)
        {
            mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE);
            mImage = XmlHelper.GetAttribute<string>(configNode, IMAGE_ATTRIBUTE);
            mPressedImage = XmlHelper.GetAttribute<string>(configNode, PRESSED_IMAGE_ATTRIBUTE, false, string.Empty);
            mClickSound = XmlHelper.GetAttribute<string>(configNode, CLICK_SOUND_ATTRIBUTE, false, string.Empty);
            mPosition = XmlHelper.GetAttribute<Point>(configNode, POSITION_ATTRIBUTE);
            mWidth = XmlHelper.GetAttribute<int>(configNode, WIDTH_ATTRIBUTE);
            mHeight = XmlHelper.GetAttribute<int>(configNode, HEIGHT_ATTRIBUTE);
            mKeyBinding = XmlHelper.GetAttribute<Keys>(configNode, KEY_BINDING_ATTRIBUTE, false, Keys.None);
        }
    }
}
