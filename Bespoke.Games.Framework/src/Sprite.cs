/*
 * A texture drawn into a screen rectangle; a scene object kept in SceneManager's Sprite bucket or
 * in SpriteManager's list. Draw hands it to SpriteManager.DrawSprite.
 */
using System.ComponentModel;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// A 2D texture drawn into a rectangle of the screen.
    /// </summary>
    public class Sprite : SceneObjectBase
    {
        /// <summary>
        /// The kind of scene object a sprite is.
        /// </summary>
        public static readonly SceneObjectType SceneObjectType = SceneObjectType.Sprite;

        #region Fields

        private Texture2D mTexture;
        private Rectangle mRectangle;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the texture drawn.
        /// </summary>
        [Browsable(false)]
        public Texture2D Texture
        {
            get { return mTexture; }
            set { mTexture = value; }
        }

        /// <summary>
        /// Gets or sets the screen rectangle the texture is stretched into.
        /// </summary>
        public Rectangle Rectangle
        {
            get { return mRectangle; }
            set { mRectangle = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Sprite"/> class.
        /// </summary>
        /// <param name="graphicsDevice">The graphics device (the sprite draws through SpriteManager).</param>
        /// <param name="contentItem">The content item of the texture, or null.</param>
        /// <param name="name">The name of the sprite.</param>
        /// <param name="texture">The texture.</param>
        /// <param name="rectangle">The screen rectangle.</param>
        public Sprite(GraphicsDevice graphicsDevice, ContentItem contentItem, string name, Texture2D texture, Rectangle rectangle)
            : base(name, contentItem)
        {
            Assert.ParamIsNotNull("texture", texture);

            mSceneObjectType = Sprite.SceneObjectType;
            mTexture = texture;
            mRectangle = rectangle;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the sprite; a plain sprite does not change.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the sprite through SpriteManager.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            SpriteManager.DrawSprite(this);
        }

        #endregion
    }
}
