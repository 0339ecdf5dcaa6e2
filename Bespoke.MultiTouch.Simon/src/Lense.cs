/*
 * A Button that draws only when its owner asks: its normal Draw is empty and CustomDraw forwards
 * to Button's drawing. It also stores a colour, a click sound named after an AvailableSounds
 * value, and a key binding.
 */
using System;
using Bespoke.Games.Framework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.MultiTouch.Simon
{
    public class Lense : Button
    {
        public Lense(UIManager uiManager, string name, string image, string pressedImage, Point position, int width, int height, Color color, AvailableSounds sound, Keys keyBinding)
            : base
            (
                uiManager,
                name,
                image,
                width,
                height,
                position,
                String.Empty,
                pressedImage
            )
        {
            mColor = color;
            // The sound is stored by the enum value's name, the same form SoundManager.Play
            // receives elsewhere.
            mClickSound = sound.ToString();
            mKeyBinding = keyBinding;
        }

        public override void Draw(GameTime gameTime)
        {
            // Do Nothing - To prevent this background from drawing
        }

        public void CustomDraw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
