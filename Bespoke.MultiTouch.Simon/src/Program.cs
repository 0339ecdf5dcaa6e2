/*
 * Owns a single SimonGame for the process's whole lifetime.
 */
namespace Bespoke.MultiTouch.Simon
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game even when Run throws.
            using (SimonGame game = new SimonGame())
            {
                game.Run();
            }
        }
    }
}
