/*
 * Entry point that runs the SurfaceCommand game until it exits, then disposes it.
 */
namespace Bespoke.MultiTouch.SurfaceCommand
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            using (SurfaceCommandGame game = new SurfaceCommandGame())
            {
                game.Run();
            }
        }
    }
}
