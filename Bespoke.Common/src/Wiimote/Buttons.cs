/*
 * Eleven button names, implicitly numbered zero to ten in declared order.
 */
namespace Bespoke.Common.Wiimote
{
    public enum Buttons
    {
        A,
        B,
        Plus,
        Home,
        Minus,
        One,
        Two,
        Up,
        Down,
        Left,
        Right
    }
}
