/*
 * Makes CameraComponentBase usable as-is, with constructors that pass an optional Game on to it.
 */
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    public class CameraComponent : CameraComponentBase
    {
        /// <summary>
        /// Chains to the Game overload with null.
        /// </summary>
        public CameraComponent()
            : this(null)
        {

        }

        public CameraComponent(Game game)
            : base(game)
        {
        }
    }
}
