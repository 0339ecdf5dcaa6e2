/*
 * Signature for handlers of mouse events that carry MouseEventArgs.
 */
namespace Bespoke.Games.Framework.UI
{
    public delegate void MouseHandler(object sender, MouseEventArgs e);    
}
