/*
 * Scene object that draws one piece of text with a given font, position and color. Every
 * constructor chains to the full one, which tags the object with the String2D kind. Overloads
 * without a name use the text as the name, and those without a color use white. Create loads the
 * font through SceneManager's content manager and picks a free name. Draw hands the object to
 * SpriteManager, which must be initialized first.
 */
using System;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Bespoke.Common;

namespace Bespoke.Games.Framework
{
    public class String2D : SceneObjectBase
    {
        /// <summary>
        /// Shares the enum type's name, so inside this class SceneObjectType refers to this field;
        /// the constructor and Create both use its value.
        /// </summary>
        public static readonly SceneObjectType SceneObjectType = SceneObjectType.String2D;

        private SpriteFont mFont;
        private string mText;
        private Vector2 mPosition;
        private Microsoft.Xna.Framework.Color mColor;

        #region Properties

        public String Text
        {
            get { return mText; }
            set { mText = value; }
        }
        /// <summary>
        /// Hidden from property-grid browsing.
        /// </summary>
        [Browsable(false)]
        public SpriteFont Font
        {
            get { return mFont; }
            set { mFont = value; }
        }
        public Vector2 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }
        public Microsoft.Xna.Framework.Color Color
        {
            get { return mColor; }
            set { mColor = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The name is taken from the text, so two objects with the same text collide when both are
        /// added through AddSceneObject.
        /// </summary>
        public String2D(ContentItem contentItem, SpriteFont font, string text, float x, float y, Microsoft.Xna.Framework.Color color)
            : this(contentItem, text, font, text, new Vector2(x, y), color)
        {
        }

        public String2D(ContentItem contentItem, string name, SpriteFont font, string text, float x, float y, Microsoft.Xna.Framework.Color color)
            : this(contentItem, name, font, text, new Vector2(x, y), color)
        {
        }

        public String2D(ContentItem contentItem, SpriteFont font, string text, float x, float y)
            : this(contentItem, text, font, text, new Vector2(x, y), Microsoft.Xna.Framework.Color.White)
        {
        }

        public String2D(ContentItem contentItem, string name, SpriteFont font, string text, float x, float y)
            : this(contentItem, name, font, text, new Vector2(x, y), Microsoft.Xna.Framework.Color.White)
        {
        }

        public String2D(ContentItem contentItem, string name, SpriteFont font, string text, Vector2 position, Microsoft.Xna.Framework.Color color) : base(name, contentItem)
        {
            mSceneObjectType = String2D.SceneObjectType;
            
            mFont = font;
            mText = text;
            mPosition = position;
            mColor = color;
        }
        #endregion

        /// <summary>
        /// Does not add the object to SceneManager, so two calls to Create before either result is
        /// added return the same name. With an empty base name, naming starts from "String2D",
        /// giving String2D, then String2D1 and so on as earlier ones are added.
        /// </summary>
        public static String2D Create(string fontName, string text, Vector2 position, Microsoft.Xna.Framework.Color color)
        {

            SpriteFont font = SceneManager.Content.Load<SpriteFont>(fontName);

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fontName);

            string name = SceneManager.GetAvailableSceneObjectName(string.Empty, SceneObjectType);            
            ContentItem contentItem = new ContentItem(SceneManager.ContentPipelines[ContentType.Font], name, fileInfo);

            // The generated name names both the ContentItem and the object.
            return new String2D(contentItem, name, font, text, position, color);
        }

        /// <summary>
        /// Virtual, so a subclass can change how the text is drawn; this version opens and closes a
        /// sprite batch on every call.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            SpriteManager.DrawString(this);
        }
    }
}
