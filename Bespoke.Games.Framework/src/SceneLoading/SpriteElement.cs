/*
 * Holds one sprite entry of a scene as it moves between its XML form (a "sprite" element with
 * name, texture, position, width and height) and a live Sprite. A width or height of 0 takes the
 * texture's own size. The texture is loaded through SceneManager's content manager.
 */
using System.ComponentModel;
using System.Xml;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.SceneLoading
{
    /// <summary>
    /// Represents the Xml element "sprite".
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SpriteElement
    {
        /// <summary>
        /// Element name, "sprite".
        /// </summary>
        public const string ELEMENT_NAME = "sprite";
        private const string NAME_ATTRIBUTE = "name";
        private const string TEXTURE_ATTRIBUTE = "texture";
        private const string POSITION_ATTRIBUTE = "position";
        private const string WIDTH_ATTRIBUTE = "width";
        private const string HEIGHT_ATTRIBUTE = "height";

        #region Fields

        private string mName;
        private string mTexture;
        private Vector2 mPosition;
        private int mWidth;
        private int mHeight;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance from a sprite element; a malformed node throws.
        /// </summary>
        public SpriteElement(XmlNode configNode)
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
            writer.WriteAttributeString(TEXTURE_ATTRIBUTE, mTexture);
            writer.WriteAttributeString(POSITION_ATTRIBUTE, XmlHelper.ToString(mPosition));
            writer.WriteAttributeString(WIDTH_ATTRIBUTE, XmlHelper.ToString(mWidth));
            writer.WriteAttributeString(HEIGHT_ATTRIBUTE, XmlHelper.ToString(mHeight));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates the sprite, loading its texture.
        /// </summary>
        public Sprite ToSprite(GraphicsDevice graphicsDevice)
        {
            Texture2D texture = SceneManager.Content.Load<Texture2D>(mTexture);
            Rectangle rectangle = new Rectangle((int)mPosition.X, (int)mPosition.Y,
                (mWidth > 0) ? mWidth : texture.Width, (mHeight > 0) ? mHeight : texture.Height);
            ContentItem contentItem = new ContentItem(SceneManager.ContentPipelines[ContentType.Texture], mTexture, mTexture);
            return new Sprite(graphicsDevice, contentItem, mName, texture, rectangle);
        }

        #endregion

        /// <summary>
        /// Reads the attributes; width and height may be left out.
        /// </summary>
        private void ParseConfig(XmlNode configNode)
        {
            mName = XmlHelper.GetAttribute<string>(configNode, NAME_ATTRIBUTE);
            mTexture = XmlHelper.GetAttribute<string>(configNode, TEXTURE_ATTRIBUTE);
            mPosition = XmlHelper.GetAttribute<Vector2>(configNode, POSITION_ATTRIBUTE);
            mWidth = XmlHelper.GetAttribute<int>(configNode, WIDTH_ATTRIBUTE, false, 0);
            mHeight = XmlHelper.GetAttribute<int>(configNode, HEIGHT_ATTRIBUTE, false, 0);
        }
    }
}
