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

        #region Properties

        /// <summary>
        /// Gets or sets the name of the button.
        /// </summary>
        [DisplayName("(Name)")]
        [Description("The name of the button.")]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Gets or sets the asset name of the normal image.
        /// </summary>
        [Description("The asset name of the button's image.")]
        [TypeConverter(typeof(TextureTypeConverter))]
        public string Image
        {
            get { return mImage; }
            set { mImage = value; }
        }

        /// <summary>
        /// Gets or sets the asset name of the pressed image (empty for none).
        /// </summary>
        [Description("The asset name of the button's pressed image.")]
        [TypeConverter(typeof(TextureTypeConverter))]
        public string PressedImage
        {
            get { return mPressedImage; }
            set { mPressedImage = value; }
        }

        /// <summary>
        /// Gets or sets the cue played on a click (empty for none).
        /// </summary>
        [Description("The sound played when the button is clicked.")]
        public string ClickSound
        {
            get { return mClickSound; }
            set { mClickSound = value; }
        }

        /// <summary>
        /// Gets or sets the top left corner on screen.
        /// </summary>
        [Description("The position of the button on screen.")]
        public Point Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Gets or sets the width on screen.
        /// </summary>
        [Description("The width of the button on screen.")]
        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height on screen.
        /// </summary>
        [Description("The height of the button on screen.")]
        public int Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        /// <summary>
        /// Gets or sets the key bound to the button.
        /// </summary>
        [Description("The key bound to the button.")]
        public Keys KeyBinding
        {
            get { return mKeyBinding; }
            set { mKeyBinding = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonElement"/> class.
        /// </summary>
        public ButtonElement()
        {
            Clear();
        }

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
        /// Clears this instance to its default values.
        /// </summary>
        public void Clear()
        {
            mName = string.Empty;
            mImage = string.Empty;
            mPressedImage = string.Empty;
            mClickSound = string.Empty;
            mPosition = Point.Zero;
            mWidth = 0;
            mHeight = 0;
            mKeyBinding = Keys.None;
        }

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
            try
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
            catch
            {
                Clear();
                throw;
            }
        }
    }
}
