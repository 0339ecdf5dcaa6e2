/*
 * MouseEmulator's gesture rules, driven by camera frames through a real FtirSurface (which joins
 * blobs into FtirPoints) and observed on the X display: pointer position, buttons, wheel and keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;
using static Bespoke.MultiTouch.MouseEmulation.Tests.TouchSurface;

namespace Bespoke.MultiTouch.MouseEmulation.Tests
{
    /// <summary>
    /// Shares the "X display" collection with MainFormTests, so xUnit never runs them at the same
    /// time against the one pointer and keyboard.
    /// </summary>
    [Collection("X display")]
    public sealed class MouseEmulatorTests : IDisposable
    {
        /// <summary>
        /// X keysyms for Tab and left Alt; KeyCode turns them into this display's keycodes before
        /// events are matched.
        /// </summary>
        private const int TabKeySym = 0xff09;
        private const int AltKeySym = 0xffe9;

        private XDisplay mDisplay = new XDisplay();

        public void Dispose()
        {
            mDisplay.Dispose();
        }

        /// <summary>
        /// X button numbers: 1 is left, 3 is right, and 4 and 5 are the wheel up and down.
        /// </summary>
        private static List<XInput> Presses(List<XInput> inputs, uint button)
        {
            return inputs.Where(input => input.Type == XInput.ButtonPress && input.Detail == button).ToList();
        }

        [Fact]
        public void OneFingerMovesThePointerToItsScreenPosition()
        {
            List<Rectangle[]> gesture = new List<Rectangle[]>();
            for (int step = 0; step < 8; step++)
            {
                // Moves 4 right and 2 down per frame, so the last of the eight frames, step 7, has
                // the finger at (38, 24).
                gesture.Add(new[] { Finger(10 + 4 * step, 10 + 2 * step) });
            }

            Play(mDisplay, gesture);

            Assert.Equal(ScreenCenter(Finger(38, 24)), mDisplay.Pointer);
        }

        /// <summary>
        /// Three frames of touch give one left click; sixteen frames are held too long and give
        /// none.
        /// </summary>
        [Theory]
        [InlineData(3, 1)]
        [InlineData(16, 0)]
        public void LiftingASingleFingerClicksLeftOnlyAfterAShortTouch(int touchFrames, int clicks)
        {
            Rectangle finger = Finger(50, 50);

            List<XInput> inputs = Play(mDisplay, Enumerable.Repeat(new[] { finger }, touchFrames).ToList());

            Assert.Equal(clicks, Presses(inputs, 1).Count);
            Assert.All(Presses(inputs, 1), press => Assert.Equal(ScreenCenter(finger), new Point(press.X, press.Y)));
            Assert.Empty(Presses(inputs, 3));
        }

        [Fact]
        public void TwoCloseFingersLandingTogetherDoubleClickOnceAtTheFirst()
        {
            Rectangle first = Finger(60, 60);

            // The second finger is 15 pixels to the right and both land in the same frame; two
            // presses and two releases make one double click.
            List<XInput> inputs = Play(mDisplay, Enumerable.Repeat(new[] { first, Finger(75, 60) }, 5).ToList());

            Assert.Equal(2, Presses(inputs, 1).Count);
            Assert.Equal(2, inputs.Count(input => input.Type == XInput.ButtonRelease && input.Detail == 1));
            Assert.Equal(ScreenCenter(first), new Point(Presses(inputs, 1)[0].X, Presses(inputs, 1)[0].Y));
        }

        /// <summary>
        /// Button 3 when the later finger is right of the held one (56 &gt; 40), button 1 when it
        /// is left (64 &lt; 80); moving up instead of down keeps button 3.
        /// </summary>
        [Theory]
        [InlineData(40, 56, 60, 4, 3)]
        [InlineData(80, 64, 60, 4, 1)]
        [InlineData(40, 56, 40, -4, 3)]
        public void ALaterCloseFingerDragsWithTheButtonOfItsSide(int heldX, int laterX, int laterY, int stepY, uint button)
        {
            Rectangle held = Finger(heldX, 60);
            // Four frames of the held finger alone make it land first, before the later finger
            // appears and moves six steps.
            List<Rectangle[]> gesture = Enumerable.Repeat(new[] { held }, 4).ToList();
            for (int step = 0; step < 6; step++)
            {
                gesture.Add(new[] { held, Finger(laterX, laterY + stepY * step) });
            }

            List<XInput> inputs = Play(mDisplay, gesture);

            XInput press = Assert.Single(inputs, input => input.Type == XInput.ButtonPress);
            XInput release = Assert.Single(inputs, input => input.Type == XInput.ButtonRelease);
            Assert.Equal(new[] { button, button }, new[] { press.Detail, release.Detail });
            Assert.Equal(ScreenCenter(held), new Point(press.X, press.Y));
            // The drag presses at the held finger and releases where the later finger was on its
            // last step, step 5.
            Assert.Equal(ScreenCenter(Finger(laterX, laterY + stepY * 5)), new Point(release.X, release.Y));
        }

        [Theory]
        [InlineData(4, 5)]
        [InlineData(-4, 4)]
        public void AFarFingerMovingUpOrDownBesideAnAnchoredOneTurnsTheWheel(int stepY, uint wheelButton)
        {
            List<Rectangle[]> gesture = new List<Rectangle[]>();
            for (int step = 0; step < 8; step++)
            {
                // The fingers are 100 pixels apart; moving down 4 per frame expects button 5, and
                // moving up expects button 4.
                gesture.Add(new[] { Finger(20, 50), Finger(120, 50 + stepY * step) });
            }

            List<XInput> inputs = Play(mDisplay, gesture);

            Assert.NotEmpty(Presses(inputs, wheelButton));
            // Every press is a wheel press, so neither finger clicks.
            Assert.Equal(Presses(inputs, wheelButton).Count, inputs.Count(input => input.Type == XInput.ButtonPress));
        }

        [Theory]
        [InlineData(4, 0u)]
        [InlineData(-4, XInput.ShiftMask)]
        public void AnUpperFingerSwipingAboveAnAnchoredOneSwitchesWindows(int stepX, uint shift)
        {
            List<Rectangle[]> gesture = new List<Rectangle[]>();
            for (int step = 0; step < 10; step++)
            {
                // The upper finger at y = 20 swipes sideways above the one resting at y = 90: to
                // the right gives Alt+Tab, to the left Shift+Alt+Tab.
                gesture.Add(new[] { Finger(60 + stepX * step, 20), Finger(60, 90) });
            }

            List<XInput> inputs = Play(mDisplay, gesture);

            uint tab = mDisplay.KeyCode(TabKeySym);
            uint alt = mDisplay.KeyCode(AltKeySym);
            XInput firstTab = inputs.First(input => input.Type == XInput.KeyPress && input.Detail == tab);
            // Only the Alt and Shift bits of the first Tab press's modifier state are compared.
            Assert.Equal(XInput.AltMask | shift, firstTab.State & (XInput.AltMask | XInput.ShiftMask));
            XInput last = inputs.Last();
            // The gesture ends with Alt released, the last event recorded.
            Assert.Equal(new[] { (uint)XInput.KeyRelease, alt }, new[] { (uint)last.Type, last.Detail });
            Assert.Empty(inputs.Where(input => input.Type == XInput.ButtonPress));
        }
    }
}
