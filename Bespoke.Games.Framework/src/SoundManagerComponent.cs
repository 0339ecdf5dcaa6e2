/*
 * Game component that drives SoundManager's audio engine once per frame.
 */
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Calls SoundManager.Update every frame.
    /// </summary>
    public class SoundManagerComponent : GameComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoundManagerComponent"/> class.
        /// </summary>
        public SoundManagerComponent(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Updates the audio engine.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            SoundManager.Update();
            base.Update(gameTime);
        }
    }
}
