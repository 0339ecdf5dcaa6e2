/*
 * Names two sound identifiers: a positive response and a selection.
 */
namespace Bespoke.MultiTouch.SurfaceCommand
{
    public enum AvailableSounds
    {
        PositiveResponse,
        Selection,
    }
}
