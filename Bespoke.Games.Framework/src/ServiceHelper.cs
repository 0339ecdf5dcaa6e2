/*
 * Registers a game service under its own type.
 */
using Bespoke.Common;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Helpers for game services.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// Adds the service to the game's services under the type T.
        /// </summary>
        public static void AddService<T>(Game game, T service)
        {
            Assert.ParamIsNotNull("game", game);
            Assert.ParamIsNotNull("service", service);

            game.Services.AddService(typeof(T), service);
        }
    }
}
