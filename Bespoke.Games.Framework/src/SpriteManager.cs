/*
 * Static helper that owns one SpriteBatch and a default font shared by 2D drawing. Initialize must
 * run first, because every draw method uses sSpriteBatch. Sprites in the list are updated by
 * Update and painted by Draw in a single batch. DrawSprite, DrawString and DrawTexture2D each draw
 * one item in a batch of their own. Every batch uses non-premultiplied alpha blending.
 */
using System;
using System.Collections.Generic;
using Bespoke.Common;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    public static class SpriteManager
    {
        private static SpriteFont sDefaultFont;
        private static SpriteBatch sSpriteBatch;
        /// <summary>
        /// Kept in insertion order, which Draw paints in. A sprite can be listed twice, and
        /// RemoveSprite takes out only its first occurrence.
        /// </summary>
        private static List<Sprite> sSprites;

        static SpriteManager()
        {
            sSprites = new List<Sprite>();
        }

        public static SpriteFont DefaultFont
        {
            get { return sDefaultFont; }
            set { sDefaultFont = value; }
        }
        public static SpriteBatch SpriteBatch
        {
            get { return sSpriteBatch; }
            set{sSpriteBatch = value;}
        }

        public static void Initialize(Game game)
        {
            SpriteManager.Initialize(game.Content, game.GraphicsDevice);
        }

        /// <summary>
        /// Uses FontManager's font when it is set and otherwise loads the Arial 12 asset through
        /// the given content manager. It also creates a new batch and empties the sprite list, so
        /// calling it again drops sprites added earlier.
        /// </summary>
        public static void Initialize(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            Assert.ParamIsNotNull("contentManager", contentManager);
            Assert.ParamIsNotNull("graphicsDevice", graphicsDevice);

            if (FontManager.Arial12Regular != null)
            {
                sDefaultFont = FontManager.Arial12Regular;
            }
            else
            {
                // The path is relative to the content manager's root directory, and Load throws if
                // the asset is not found there.
                sDefaultFont = contentManager.Load<SpriteFont>("Content\\Fonts\\Arial_12_Regular");                
            }
            
            sSpriteBatch = new SpriteBatch(graphicsDevice);
            sSprites.Clear();
        }

        public static void Clear()
        {
            sSprites.Clear();
        }

        public static void AddSprite(Sprite sprite)
        {
            sSprites.Add(sprite);
        }
        public static void RemoveSprite(Sprite sprite)
        {
            sSprites.Remove(sprite);
        }

        /// <summary>
        /// All listed sprites are drawn in one Begin/End pair with immediate sort, so later sprites
        /// are painted over earlier ones. The 3D drawing sets its own device states, so the batch's
        /// states do not disturb it.
        /// </summary>
        public static void Draw()
        {
            if (sSprites.Count > 0)
            {
                sSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                foreach (Sprite sprite in sSprites)
                {
                    sSpriteBatch.Draw(sprite.Texture, sprite.Rectangle, Color.White);
                }
                sSpriteBatch.End();
            }
        }
        public static void Update(GameTime gameTime)
        {
            if (sSprites.Count > 0)
            {
                foreach (Sprite sprite in sSprites)
                {
                    sprite.Update(gameTime);
                }
            }
        }
        /// <summary>
        /// Draws one sprite at once in its own Begin/End, whether or not it is in the list.
        /// </summary>
        public static void DrawSprite(Sprite sprite)
        {
            sSpriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied);            
            sSpriteBatch.Draw(sprite.Texture, sprite.Rectangle, Color.White);
            sSpriteBatch.End();
        }

        #region DrawString
        /// <summary>
        /// Uses the default font, so Initialize must have run.
        /// </summary>
        public static void DrawString(String text, float x, float y, Color color)
        {
            SpriteManager.DrawString(sDefaultFont, text, x, y, color);
        }

        /// <summary>
        /// Every DrawString overload runs its own Begin/End. This is simple to
        /// call but costs one batch per string.
        /// </summary>
        public static void DrawString(SpriteFont font, string text, float x, float y, Color color)
        {
            sSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            
            sSpriteBatch.DrawString(font, text, new Vector2( x ,y),color);
            sSpriteBatch.End();        
        }


        public static void DrawString(String text, Vector2 position, Color color)
        {
            SpriteManager.DrawString(sDefaultFont, text, position, color);
        }
        public static void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            sSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            sSpriteBatch.DrawString(font, text, position, color);
            sSpriteBatch.End();
        }
        /// <summary>
        /// Reads font, text, position and color from the String2D at the moment of the call, so
        /// changes to its properties show on the next draw.
        /// </summary>
        public static void DrawString(String2D string2D)
        {            
            sSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            sSpriteBatch.DrawString(string2D.Font, string2D.Text, string2D.Position, string2D.Color);
            sSpriteBatch.End();
        }

        /// <summary>
        /// Under Immediate sort, items are drawn in the order submitted, so layerDepth does not
        /// reorder anything across these single-string batches.
        /// </summary>
        public static void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            sSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            sSpriteBatch.DrawString(font, text, position, color, rotation, origin, scale, effects, layerDepth);
        
            sSpriteBatch.End();        
        }
        #endregion

        #region DrawTexture2D
        /// <summary>
        /// Draws the texture at full size with its top-left corner at position, tinted by color;
        /// White leaves the colors unchanged.
        /// </summary>
        public static void DrawTexture2D(Texture2D texture, Vector2 position, Color color)
        {
            sSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            sSpriteBatch.Draw(texture, position, color);
            sSpriteBatch.End();
        }
        #endregion
    }
}
