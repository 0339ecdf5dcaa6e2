/*
 * Phases a screen goes through as it appears, stays active, disappears and hides.
 */
namespace Bespoke.Games.Framework
{
    public enum ScreenState
    {
        TransitionOn,

        Active,

        TransitionOff,

        Hidden,
    }
}
