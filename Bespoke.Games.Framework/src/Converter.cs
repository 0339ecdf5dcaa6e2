/*
 * Converts between System.Drawing values (used by the surface) and their XNA counterparts.
 */
namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Conversions between System.Drawing and XNA types.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Converts a System.Drawing rectangle to an XNA rectangle.
        /// </summary>
        public static Microsoft.Xna.Framework.Rectangle ToXnaRectangle(System.Drawing.Rectangle rectangle)
        {
            return new Microsoft.Xna.Framework.Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
    }
}
