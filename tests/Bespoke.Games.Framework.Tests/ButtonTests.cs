/*
 * Click routing: a mouse press clicks the topmost button under the pointer; a cancelled
 * PreviewClick holds back Click.
 */
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    [Collection("Game")]
    public class ButtonTests
    {
        /// <summary>
        /// A fresh manager for each test, so buttons from one test do not receive another test's
        /// mouse input.
        /// </summary>
        private readonly UIManager mUIManager;

        public ButtonTests(GameFixture fixture)
        {
            mUIManager = new UIManager(fixture.Game);
        }

        /// <summary>
        /// Last and current states share a position. A click needs the left button released in
        /// LastState and pressed in CurrentState.
        /// </summary>
        private static MouseHelper Mouse(int x, int y, bool wasDown, bool isDown)
        {
            MouseHelper mouse = new MouseHelper();
            mouse.LastState = new MouseState(x, y, 0, wasDown ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            mouse.CurrentState = new MouseState(x, y, 0, isDown ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            return mouse;
        }

        [Fact]
        public void MousePress_ClicksTheTopmostButtonUnderThePointer()
        {
            Button below = new Button(mUIManager, "Below", "image", 100, 100, new Point(0, 0));
            // Added after below and overlapping it from 25 to 75 on each axis.
            Button above = new Button(mUIManager, "Above", "image", 50, 50, new Point(25, 25));
            string clicked = null;
            below.Click += delegate { clicked = "Below"; };
            above.Click += delegate { clicked = "Above"; };
            mUIManager.AddControl(below);
            mUIManager.AddControl(above);

            // A button held down in both states counts as no new press.
            mUIManager.RouteMouse(Mouse(40, 40, true, true));
            Assert.Null(clicked);
            // (40,40) lies inside both buttons, and the one added later wins.
            mUIManager.RouteMouse(Mouse(40, 40, false, true));
            Assert.Equal("Above", clicked);
            // (10,90) lies only inside the lower button.
            mUIManager.RouteMouse(Mouse(10, 90, false, true));
            Assert.Equal("Below", clicked);
            clicked = null;
            // (150,40) is outside both buttons, so nothing is clicked.
            mUIManager.RouteMouse(Mouse(150, 40, false, true));
            Assert.Null(clicked);
        }

        [Fact]
        public void CancelledPreviewClick_ShowsThePressWithoutClick()
        {
            Button lense = new Button(mUIManager, "Lense", "image", 100, 100, new Point(0, 0), string.Empty, "pressed");
            bool clicked = false;
            // Cancelling in PreviewClick is what keeps Click from being raised.
            lense.PreviewClick += (sender, e) => e.Cancel = true;
            lense.Click += delegate { clicked = true; };

            lense.PerformClick();

            Assert.False(clicked);
        }
    }
}
