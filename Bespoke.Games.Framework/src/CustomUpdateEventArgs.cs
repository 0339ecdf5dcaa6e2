/*
 * Packs the GameTime given to the constructor into event arguments, so update handlers can read it
 * but not replace it.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    public class CustomUpdateEventArgs : EventArgs
    {
        private GameTime mGameTime;
        public GameTime GameTime
        {
            get { return mGameTime; }            
        }

        public CustomUpdateEventArgs (GameTime gameTime) 
        {
            mGameTime = gameTime;
        }


    }
}
