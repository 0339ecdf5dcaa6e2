/*
 * Entry point that runs the calibration demo game until it exits, then disposes it.
 */
namespace Bespoke.MultiTouch.CalibrationDemo
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            using (CalibrationDemoGame lGame = new CalibrationDemoGame())
            {
                // Blocks until Exit.
                lGame.Run();
            }
        }
    }
}
