/*
 * Polls the keyboard once per update, keeping this frame's and the previous frame's state, so
 * callers can ask whether a key is down or went down this frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.Input
{
    /// <summary>
    /// Game component holding the keyboard state of the current and the previous frame.
    /// </summary>
    public class KeyboardComponent : GameComponent
    {
        #region Fields

        private KeyboardState mCurrentState;
        private KeyboardState mLastState;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardComponent"/> class.
        /// </summary>
        public KeyboardComponent(Game game)
            : base(game)
        {
        }

        #region Public Methods

        /// <summary>
        /// Reads the keyboard; both states start equal, so nothing counts as pressed on the first
        /// frame.
        /// </summary>
        public override void Initialize()
        {
            mCurrentState = Keyboard.GetState();
            mLastState = mCurrentState;
            base.Initialize();
        }

        /// <summary>
        /// Moves this frame's state to the previous one and reads the keyboard.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            SetState(Keyboard.GetState());
            base.Update(gameTime);
        }

        /// <summary>
        /// Gets whether the key is down in this frame.
        /// </summary>
        public bool IsKeyDown(Keys key)
        {
            return mCurrentState.IsKeyDown(key);
        }

        /// <summary>
        /// Gets whether the key went down in this frame (down now, up in the previous frame).
        /// </summary>
        public bool WasKeyPressedThisFrame(Keys key)
        {
            return mCurrentState.IsKeyDown(key) && mLastState.IsKeyUp(key);
        }

        #endregion

        /// <summary>
        /// Advances one frame with the given state.
        /// </summary>
        internal void SetState(KeyboardState state)
        {
            mLastState = mCurrentState;
            mCurrentState = state;
        }
    }
}
