/*
 * Loads the framework's two fonts once and hands them out.
 */
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Process-wide fonts. They are null until Initialize runs.
    /// </summary>
    public static class FontManager
    {
        private static SpriteFont sArial12Regular;
        private static SpriteFont sArial18Regular;

        /// <summary>
        /// Gets the 12 point regular font.
        /// </summary>
        public static SpriteFont Arial12Regular
        {
            get { return sArial12Regular; }
        }

        /// <summary>
        /// Gets the 18 point regular font.
        /// </summary>
        public static SpriteFont Arial18Regular
        {
            get { return sArial18Regular; }
        }

        /// <summary>
        /// Loads the fonts through the game's content manager.
        /// </summary>
        public static void Initialize(Game game)
        {
            Assert.ParamIsNotNull("game", game);

            sArial12Regular = game.Content.Load<SpriteFont>("Content\\Fonts\\Arial_12_Regular");
            sArial18Regular = game.Content.Load<SpriteFont>("Content\\Fonts\\Arial_18_Regular");
        }
    }
}
