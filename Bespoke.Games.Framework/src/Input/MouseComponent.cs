/*
 * Polls the mouse once per update into a MouseHelper, which compares this frame's state with the
 * previous frame's; the component passes on the helper's answers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.Input
{
    /// <summary>
    /// Game component holding the mouse state of the current and the previous frame.
    /// </summary>
    public class MouseComponent : GameComponent
    {
        private MouseHelper mMouseHelper;

        #region Properties

        /// <summary>
        /// Gets the horizontal position of the mouse in the window.
        /// </summary>
        public int AbsolutePositionX
        {
            get { return mMouseHelper.AbsolutePositionX; }
        }

        /// <summary>
        /// Gets the vertical position of the mouse in the window.
        /// </summary>
        public int AbsolutePositionY
        {
            get { return mMouseHelper.AbsolutePositionY; }
        }

        /// <summary>
        /// Gets the horizontal movement since the previous frame.
        /// </summary>
        public int RelativePositionX
        {
            get { return mMouseHelper.RelativePositionX; }
        }

        /// <summary>
        /// Gets the vertical movement since the previous frame.
        /// </summary>
        public int RelativePositionY
        {
            get { return mMouseHelper.RelativePositionY; }
        }

        /// <summary>
        /// Gets whether the left button is down in this frame and was in the previous one.
        /// </summary>
        public bool IsLeftButtonHeldDown
        {
            get { return mMouseHelper.IsLeftButtonHeldDown; }
        }

        /// <summary>
        /// Gets whether the left button went down in this frame.
        /// </summary>
        public bool WasLeftButtonPressedThisFrame
        {
            get { return mMouseHelper.WasLeftButtonPressedThisFrame; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseComponent"/> class.
        /// </summary>
        public MouseComponent(Game game)
            : base(game)
        {
            mMouseHelper = new MouseHelper();
        }

        #region Public Methods

        /// <summary>
        /// Reads the mouse; both states start equal.
        /// </summary>
        public override void Initialize()
        {
            mMouseHelper.CurrentState = Mouse.GetState();
            mMouseHelper.LastState = mMouseHelper.CurrentState;
            base.Initialize();
        }

        /// <summary>
        /// Moves this frame's state to the previous one and reads the mouse.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            SetState(Mouse.GetState());
            base.Update(gameTime);
        }

        #endregion

        /// <summary>
        /// Advances one frame with the given state.
        /// </summary>
        internal void SetState(MouseState state)
        {
            mMouseHelper.LastState = mMouseHelper.CurrentState;
            mMouseHelper.CurrentState = state;
        }
    }
}
