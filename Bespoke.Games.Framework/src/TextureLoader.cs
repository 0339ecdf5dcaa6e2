/*
 * Loads a texture named in a scene file: an image file when the name is one on disk (as the
 * scene loaders' base-path overloads give), otherwise a built content asset.
 */
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Loads textures from image files or content.
    /// </summary>
    internal static class TextureLoader
    {
        /// <summary>
        /// Loads the texture of the given file or asset name.
        /// </summary>
        internal static Texture2D Load(ContentManager contentManager, GraphicsDevice graphicsDevice, string name)
        {
            if (File.Exists(name))
            {
                return Texture2D.FromFile(graphicsDevice, name);
            }
            return contentManager.Load<Texture2D>(name);
        }
    }
}
