/*
 * Game component that holds the UI buttons of a game: it routes mouse clicks to the button under
 * the pointer (a press of the left button clicks the topmost button there), counts down the
 * buttons' pressed images and draws the buttons in the order they were added.
 */
using System.Collections.Generic;
using Bespoke.Common;
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.UI
{
    /// <summary>
    /// Holds, routes input to and draws the UI buttons.
    /// </summary>
    public class UIManager : DrawableGameComponent
    {
        #region Fields

        private List<Button> mControls;
        private MouseHelper mMouseHelper;
        private SpriteBatch mSpriteBatch;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the sprite batch the buttons draw with.
        /// </summary>
        internal SpriteBatch SpriteBatch
        {
            get
            {
                if (mSpriteBatch == null)
                {
                    mSpriteBatch = new SpriteBatch(GraphicsDevice);
                }
                return mSpriteBatch;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UIManager"/> class.
        /// </summary>
        public UIManager(Game game)
            : base(game)
        {
            mControls = new List<Button>();
            mMouseHelper = new MouseHelper();
        }

        #region Public Methods

        /// <summary>
        /// Adds a button.
        /// </summary>
        public void AddControl(Button button)
        {
            Assert.ParamIsNotNull("button", button);

            mControls.Add(button);
        }

        /// <summary>
        /// Removes a button; one not held is ignored.
        /// </summary>
        public void RemoveControl(Button button)
        {
            mControls.Remove(button);
        }

        /// <summary>
        /// Removes every button.
        /// </summary>
        public void Clear()
        {
            mControls.Clear();
        }

        /// <summary>
        /// Reads the mouse, clicks the button pressed and updates the buttons.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            mMouseHelper.LastState = mMouseHelper.CurrentState;
            mMouseHelper.CurrentState = Mouse.GetState();
            RouteMouse(mMouseHelper);

            foreach (Button button in mControls.ToArray())
            {
                button.Update(gameTime);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (Button button in mControls.ToArray())
            {
                button.Draw(gameTime);
            }

            base.Draw(gameTime);
        }

        #endregion

        /// <summary>
        /// Clicks the topmost button under the pointer when the left button went down this frame.
        /// </summary>
        internal void RouteMouse(MouseHelper mouse)
        {
            if (!mouse.WasLeftButtonPressedThisFrame)
            {
                return;
            }

            for (int i = mControls.Count - 1; i >= 0; i--)
            {
                Button button = mControls[i];
                if (button.HitTest(mouse.AbsolutePositionX, mouse.AbsolutePositionY))
                {
                    button.PerformClick();
                    return;
                }
            }
        }
    }
}
